/*
 * Message carrying the last path segment of a deep link, which MainActivity sends.
 */
namespace CYVANO.JobApp.Native.Models;

public class NavigateFromDeeplink
{
    public string DeeplinkPublicPath { get; }

    public NavigateFromDeeplink(string deeplink)
    {
        DeeplinkPublicPath = deeplink;
    }
}
