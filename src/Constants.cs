/*
 * Shared string keys used across the app: a named HttpClient, the auth cookie, stored values for
 * cookie expiry, user-retrieval failure count, web-view refresh state and theme, plus a
 * device-information header and two user-agent strings.
 */
namespace CYVANO.JobApp.Native;

internal static class Constants
{
    /// <summary>
    /// With nameof, the value equals the constant's own name.
    /// </summary>
    public const string HttpClientWithCookieContainer = nameof(HttpClientWithCookieContainer);
    public const string CookieKey = "jobapp-web-auth";
    public const string CookieExpiresAtKey = "cookie-expires-at";
    public const string UserContextRetrievalFailuresCountKey = "user-retrieval-count";
    public const string DeviceInformationHeader = "x-DeviceInformation";
    public const string JobAppWebViewUserAgent = "rr-jobapp-webview";
    public const string JobAppNativeUserAgent = "rr-jobapp-native";
    public const string LastWebViewForceRefreshDate = "last-web-view-force-refresh-date";
    public const string RequireWebViewRefresh = "require-web-view-refresh";
    public const string TriggerWebViewRefreshNotificationKey = "trigger-web-view-refresh";
    public const string ThemeKey = "theme";
}
