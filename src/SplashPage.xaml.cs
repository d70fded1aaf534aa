/*
 * Shows a splash screen whose logo, spinner and six images fade in when the page appears and leave
 * the screen on exit. OnAppearing hides the elements before the page is shown, then fades them all
 * in together over 500 ms. RunExitAnimations fades the spinner and slides the six images off at
 * the same time, then fades the logo last. Every animation step is skipped when Android reports
 * animators disabled.
 */
using Android.Animation;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.Layouts;

namespace CYVANO.JobApp.Native;

public partial class SplashPage : ContentPage
{
    private enum Direction
    {
        Left,
        Right,
        Up,
        Down,
    } 

    public SplashPage()
    {
        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        // Elements are hidden only when the fade-in will run; otherwise they would stay invisible.
        if (!SkipAnimations())
        {
            SplashLogo.Opacity = 0; 
            SplashSpinner.Opacity = 0;

            SplashA.Opacity = 0;
            SplashB.Opacity = 0;
            SplashC.Opacity = 0;
            SplashD.Opacity = 0;
            SplashE.Opacity = 0;
            SplashF.Opacity = 0;
        }

        base.OnAppearing();

        await RunEntryAnimations();
    }

    private async Task RunEntryAnimations()
    {
        if (SkipAnimations())
            return;

        await Task.WhenAll
        (
            SplashLogo.FadeTo(1, 500),
            SplashSpinner.FadeTo(1, 500),

            SplashA.FadeTo(1, 500),
            SplashB.FadeTo(1, 500),
            SplashC.FadeTo(1, 500),
            SplashD.FadeTo(1, 500),
            SplashE.FadeTo(1, 500),
            SplashF.FadeTo(1, 500)
        );
    }

    public async Task RunExitAnimations()
    {
        if (SkipAnimations())
            return;

        await Task.WhenAll
        (
            SplashSpinner.FadeTo(0, 250),           

            TranslatePosition(SplashA, SplashGrid, Direction.Right), 
            TranslatePosition(SplashB, SplashGrid, Direction.Left), 
            TranslatePosition(SplashC, SplashGrid, Direction.Right), 
            TranslatePosition(SplashD, SplashGrid, Direction.Left), 
            TranslatePosition(SplashE, SplashGrid, Direction.Right), 
            TranslatePosition(SplashF, SplashGrid, Direction.Down)
        );

        // Runs after every slide has finished, so the logo is the last element to disappear.
        await SplashLogo.FadeTo(0, 250);
    }

    private static async Task TranslatePosition(Image target, Layout parentLayout, Direction direction)
    {
        switch (direction)
        {
            case Direction.Left:
                // Moves the image's right edge to the parent's left edge, e.g. X=40 and Width=100
                // give -140.
                await target.TranslateTo((-1 * (target.Width + target.X)), 0, 250);
                break;
            case Direction.Right:
                // Moves the image's left edge to the parent's right edge, e.g. width 400 and X=40
                // give 360.
                await target.TranslateTo(parentLayout.Width - target.X, 0, 250);
                break;
            case Direction.Up:
                await target.TranslateTo(0, (-1 * (target.Height + target.Y)), 250);
                break;
            case Direction.Down:
                await target.TranslateTo(0, parentLayout.Height - target.Y, 250);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Android reports animators disabled when animations are turned off in the system settings.
    /// </summary>
    private static bool SkipAnimations() => !ValueAnimator.AreAnimatorsEnabled();
}
