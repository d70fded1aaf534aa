// Stand-in for CommunityToolkit.Maui (not served here): a background colour animation built on
// MAUI's own animation system.
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace CommunityToolkit.Maui.Extensions;

public static class ColorAnimationExtensions
{
    public static Task<bool> BackgroundColorTo(this VisualElement element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
    {
        var start = element.BackgroundColor ?? Colors.Transparent;
        var done = new TaskCompletionSource<bool>();
        new Animation(t => element.BackgroundColor = new Color(
                start.Red + (float)t * (color.Red - start.Red),
                start.Green + (float)t * (color.Green - start.Green),
                start.Blue + (float)t * (color.Blue - start.Blue),
                start.Alpha + (float)t * (color.Alpha - start.Alpha)), 0, 1, easing)
            .Commit(element, nameof(BackgroundColorTo), rate, length, finished: (_, cancelled) => done.SetResult(!cancelled));
        return done.Task;
    }
}
