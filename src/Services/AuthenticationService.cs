using System.Net;
using System.Net.Http.Json;
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Telemetry;
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Native.Services;

/// <summary>
/// Owns the session: the portal's jobapp-web-auth cookie in the shared cookie container, kept in
/// preferences with its expiry so that a restart can use it again.
/// </summary>
public class AuthenticationService
{
    public class UserInfo
    {
        public string TenantId { get; set; }
        public long EmployeeId { get; set; }
    }

    private readonly CookieContainer _cookieContainer;
    private readonly HttpClient _httpClient;
    private readonly ITelemetryService _telemetryService;
    private readonly string _rootUrl;

    public AuthenticationService(CookieContainer cookieContainer, IHttpClientFactory httpClientFactory, IConfiguration configuration, ITelemetryService telemetryService)
    {
        _cookieContainer = cookieContainer;
        _httpClient = httpClientFactory.CreateClient(Constants.HttpClientWithCookieContainer);
        _telemetryService = telemetryService;
        _rootUrl = configuration.GetRootUrl();

        // A session stored by an earlier run is put back while it has not expired.
        var storedCookie = Preferences.Default.Get<string?>(Constants.CookieKey, null);
        if (!string.IsNullOrEmpty(storedCookie) && GetStoredExpiry() > DateTime.UtcNow)
        {
            _cookieContainer.SetCookies(new Uri(_rootUrl), storedCookie);
        }
    }

    /// <summary>
    /// Sends the identity cookie of the sign-in pages to the portal, which answers with the
    /// session cookie; any failure throws.
    /// </summary>
    public async Task ConvertIdentityCookieToPublicationCookie()
    {
        var response = await _httpClient.PostAsync($"{_rootUrl}/jobapp-identity/publication-cookie", null);
        response.EnsureSuccessStatusCode();

        var cookie = response.GetJobAppWebAuthCookie();
        if (string.IsNullOrEmpty(cookie))
        {
            throw new InvalidOperationException("The portal returned no session cookie.");
        }

        // The client's handler has put the cookie into the shared container already.
        var sessionCookie = _cookieContainer.GetCookies(new Uri(_rootUrl))[Constants.CookieKey]
            ?? throw new InvalidOperationException("The portal returned an expired session cookie.");
        Preferences.Default.Set(Constants.CookieKey, cookie);
        Preferences.Default.Set(Constants.CookieExpiresAtKey, sessionCookie.Expires.ToUniversalTime());
    }

    public bool HasValidAuthenticationCookie() =>
        _cookieContainer.JobAppWebAuthCookieExists() && GetStoredExpiry() > DateTime.UtcNow;

    /// <summary>
    /// Throws when the portal does not answer with the user.
    /// </summary>
    public async Task<UserInfo> GetUserInfoAsync()
    {
        var response = await _httpClient.GetAsync($"{_rootUrl}/user-info");
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<UserInfo>()
            ?? throw new InvalidOperationException("The portal returned no user.");
    }

    public void ClearUserSessionData()
    {
        // All of the user's cookies go, the portal's identity cookie too, so that the next sign-in
        // sends none of them.
        foreach (Cookie cookie in _cookieContainer.GetAllCookies())
        {
            cookie.Expired = true;
        }

        Preferences.Default.Remove(Constants.CookieKey);
        Preferences.Default.Remove(Constants.CookieExpiresAtKey);
        _telemetryService.ClearUserContext();
    }

    private static DateTime GetStoredExpiry() => Preferences.Default.Get(Constants.CookieExpiresAtKey, DateTime.MinValue);
}
