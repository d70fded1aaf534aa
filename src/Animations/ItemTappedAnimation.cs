/*
 * Flashes a tapped view's background to the app's Gray100 resource and back to White. If either
 * resource is missing, nothing animates.
 */
using CommunityToolkit.Maui.Animations;
using CommunityToolkit.Maui.Extensions;

namespace CYVANO.JobApp.Native.Animations
{
    class ItemTappedAnimation : BaseAnimation
    {
        public override async Task Animate(VisualElement view, CancellationToken token = default)
        {
            if (Application.Current.Resources.TryGetValue("Gray100", out var highlightColor) 
                && Application.Current.Resources.TryGetValue("White", out var originalColor))
            {
                // Each leg is 250 ms with a 16 ms step, so the flash lasts about half a second.
                await view.BackgroundColorTo((Color)highlightColor, 16, 250);
                await view.BackgroundColorTo((Color)originalColor, 16, 250);
            }
        }
    }
}
