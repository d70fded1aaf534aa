/*
 * Shows an image whose source is bound through IconSource and tints it with one of two colours,
 * chosen by the app theme. A tint is applied when IconSource changes and again whenever the
 * application raises a theme change. Both paths go through SetIconColor, which swaps in a fresh
 * tint behavior.
 */
using CommunityToolkit.Maui.Behaviors;

namespace CYVANO.JobApp.Native.Components;

public partial class Icon
{
    /// <summary>
    /// The default is opaque black, used for the light theme.
    /// </summary>
    public static readonly BindableProperty LightThemeColorProperty = BindableProperty.Create(
        nameof(LightThemeColor),
        typeof(Color),
        typeof(Icon),
        Color.FromArgb("#000000")
    );

    public Color LightThemeColor
    {
        get => (Color)GetValue(LightThemeColorProperty);
        set => SetValue(LightThemeColorProperty, value);
    }

    /// <summary>
    /// The default is opaque white, used for the dark theme.
    /// </summary>
    public static readonly BindableProperty DarkThemeColorProperty = BindableProperty.Create(
        nameof(DarkThemeColor),
        typeof(Color),
        typeof(Icon),
        Color.FromArgb("#FFFFFF")
    );

    public Color DarkThemeColor
    {
        get => (Color)GetValue(DarkThemeColorProperty);
        set => SetValue(DarkThemeColorProperty, value);
    }

    public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
        nameof(IconSource),
        typeof(string),
        typeof(Icon)
    );

    public string IconSource
    {
        get => (string)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }

    public Icon()
    {
        InitializeComponent();
        // Subscribes to app-wide theme changes so the tint follows the system or app theme while
        // the icon exists.
        Application.Current.RequestedThemeChanged += OnThemeChanged;
    }

    ~Icon()
    {
        Application.Current.RequestedThemeChanged -= OnThemeChanged;
    }
    
    protected override void OnPropertyChanged(string propertyName)
    {
        base.OnPropertyChanged(propertyName);
        // Only an IconSource change reapplies the tint here, so changing a colour property alone
        // shows on the next source or theme change.
        if (propertyName == nameof(IconSource))
        {
            IconImage.Source = IconSource;
            // Reads the current theme because no theme event has arrived for this new source.
            SetIconColor(Application.Current.RequestedTheme);
        }
    }
    
    private void OnThemeChanged(object sender, AppThemeChangedEventArgs e)
    {
        SetIconColor(e.RequestedTheme);
    }
    
    /// <summary>
    /// The tint behavior of the earlier call is removed, so only the current colour applies.
    /// </summary>
    private void SetIconColor(AppTheme theme)
    {
        // Any theme other than Dark, Unspecified included, gets the light colour.
        var color = theme == AppTheme.Dark ? DarkThemeColor : LightThemeColor;
        var viewBehavior = new IconTintColorBehavior { TintColor = color };
        // Clearing also removes any other behaviors attached to the image.
        IconImage.Behaviors.Clear();
        IconImage.Behaviors.Add(viewBehavior);
    }
}
