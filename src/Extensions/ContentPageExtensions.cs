/*
 * Gives a page a status bar colour and icon style that match a theme. Dark gets a dark grey bar
 * with light content; light and unspecified get a white bar with dark content.
 */
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Core;
using Microsoft.Maui.ApplicationModel;
using Color = Microsoft.Maui.Graphics.Color;

namespace CYVANO.JobApp.Native.Extensions
{
    public static class ContentPageExtensions
    {
        private const string StatusBarDarkColorHex = "#292B30";
        private const string StatusBarLightColorHex = "#FFFFFF";

        public static void SetStatusBarColor(
            this ContentPage page,
            AppTheme theme
        )
        {
            // Unspecified falls through to the light colour.
            var statusBarColor = 
                theme == AppTheme.Light ? Color.FromArgb(StatusBarLightColorHex)
              : theme == AppTheme.Dark  ? Color.FromArgb(StatusBarDarkColorHex)
              : Color.FromArgb(StatusBarLightColorHex);

            // LightContent draws light icons, for contrast on the dark bar.
            var textColor = 
                theme == AppTheme.Dark ? StatusBarStyle.LightContent
              : theme == AppTheme.Light ? StatusBarStyle.DarkContent
              : StatusBarStyle.DarkContent;
            
            // Each call adds another behavior and leaves earlier ones attached to the page.
            page.Behaviors.Add(new StatusBarBehavior
            {
                StatusBarColor = statusBarColor,
                StatusBarStyle = textColor
            });
        }
    }
}
