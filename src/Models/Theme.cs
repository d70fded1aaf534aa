/*
 * Three Theme instances, each pairing a MAUI AppTheme with a display name and a web view class
 * name. Get maps a stored name to one of them, and IsSelected compares by reference with
 * ThemeService's selection.
 */
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVANO.JobApp.Native.Models;

public sealed class Theme : INotifyPropertyChanged
{
    #region Static readonly members
    
    public static Theme Light = new Theme(Microsoft.Maui.ApplicationModel.AppTheme.Light, AppResources.Theme_DisplayName_Light, "rrc-theme-light");
    public static Theme Dark = new Theme(Microsoft.Maui.ApplicationModel.AppTheme.Dark, AppResources.Theme_DisplayName_Dark, "rrc-theme-dark");
    public static Theme System = new Theme(Microsoft.Maui.ApplicationModel.AppTheme.Unspecified, AppResources.Theme_DisplayName_System,
        "device", AppResources.Theme_Description_System);

    public static List<Theme> AvailableThemes { get; } = new() { Light, Dark, System };
    
    #endregion

    #region Members

    public Microsoft.Maui.ApplicationModel.AppTheme AppTheme { get; }
    
    public string DisplayName { get; }
    
    public string WebViewClass { get; }
    
    public string? Description { get; }

    /// <summary>
    /// The constructor is private, so themes are the static instances and can be compared by
    /// reference.
    /// </summary>
    public bool IsSelected => ReferenceEquals(ThemeService.Instance.SelectedTheme, this);

    #endregion

    #region PropertyChanged

    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Public, because IsSelected depends on ThemeService and has no setter here that could
    /// announce its change.
    /// </summary>
    public void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion

    #region Constructor

    private Theme(Microsoft.Maui.ApplicationModel.AppTheme theme, string displayName, string webViewClass, string? description = null)
    {
        AppTheme = theme;
        DisplayName = displayName;
        Description = description;
        WebViewClass = webViewClass;
    }

    #endregion

    /// <summary>
    /// Matches the field names "Light" and "Dark"; null or any other text, "System" included, gives
    /// System.
    /// </summary>
    public static Theme Get(string? theme) => theme switch
    {
        nameof(Light) => Light,
        nameof(Dark) => Dark,
        _ => System
    };
}
