// Stand-in for CommunityToolkit.Maui (not served here): behaviors that keep their values; there is
// no status bar or native image to paint without a platform.
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Core
{
    public enum StatusBarStyle
    {
        Default,
        LightContent,
        DarkContent
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Only keeps its colour and style in this stub, while the toolkit's behavior also applies them
    /// to the platform's status bar when attached and whenever they change.
    /// </summary>
    public class StatusBarBehavior : Behavior<Page>
    {
        public static readonly BindableProperty StatusBarColorProperty =
            BindableProperty.Create(nameof(StatusBarColor), typeof(Color), typeof(StatusBarBehavior), Colors.Transparent);

        public static readonly BindableProperty StatusBarStyleProperty =
            BindableProperty.Create(nameof(StatusBarStyle), typeof(StatusBarStyle), typeof(StatusBarBehavior), StatusBarStyle.Default);

        public Color StatusBarColor
        {
            get => (Color)GetValue(StatusBarColorProperty);
            set => SetValue(StatusBarColorProperty, value);
        }

        public StatusBarStyle StatusBarStyle
        {
            get => (StatusBarStyle)GetValue(StatusBarStyleProperty);
            set => SetValue(StatusBarStyleProperty, value);
        }
    }

    /// <summary>
    /// Only keeps its tint colour here, while the toolkit's behavior tints the image of the view it
    /// is attached to.
    /// </summary>
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color? TintColor
        {
            get => (Color?)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }

    /// <summary>Runs its animation each time its view is tapped.</summary>
    public class AnimationBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty AnimationTypeProperty =
            BindableProperty.Create(nameof(AnimationType), typeof(BaseAnimation), typeof(AnimationBehavior));

        readonly TapGestureRecognizer _tap = new();
        VisualElement? _view;

        public AnimationBehavior() => _tap.Tapped += OnTapped;

        public BaseAnimation? AnimationType
        {
            get => (BaseAnimation?)GetValue(AnimationTypeProperty);
            set => SetValue(AnimationTypeProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            (bindable as View)?.GestureRecognizers.Add(_tap);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            (bindable as View)?.GestureRecognizers.Remove(_tap);
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        async void OnTapped(object? sender, TappedEventArgs e)
        {
            if (_view is not null && AnimationType is not null)
            {
                await AnimationType.Animate(_view);
            }
        }
    }
}

namespace CommunityToolkit.Maui.Animations
{
    public abstract class BaseAnimation : BindableObject
    {
        public abstract Task Animate(VisualElement view, CancellationToken token = default);
    }
}
