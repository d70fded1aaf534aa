/*
 * Loads the sign-out URL in a WebView that carries the injected cookie container. When a
 * navigation completes on a URL starting with the root URL, it unregisters the device from push
 * notifications, clears the stored session data and restarts the app. Failed navigations are only
 * recorded. Navigation and theme handlers are attached in OnAppearing and removed in
 * OnDisappearing.
 */
using System.ComponentModel;
using System.Net;

using Microsoft.Extensions.Configuration;
using Microsoft.Maui.Controls;

using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Notifications;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native;

public partial class LogoutPage : ContentPage
{
    private readonly string _rootUrl;
    private readonly PushNotificationService _pushNotificationService;
    private readonly AuthenticationService _authenticationService;
    private readonly ITelemetryService _telemetryService;

    private static App _app => (App)Application.Current!;

    public LogoutPage(CookieContainer cookieContainer, PushNotificationService pushNotificationService, AuthenticationService authenticationService, IConfiguration configuration)
    {
        _pushNotificationService = pushNotificationService;
        _authenticationService = authenticationService;
        _rootUrl = configuration.GetRootUrl();
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();

        InitializeComponent();

        // Cookies is assigned before Source, so the container is attached when the sign-out URL
        // starts loading.
        WebViewLogout.Cookies = cookieContainer;
        WebViewLogout.Source = _rootUrl + "/signout";
    }

    protected override void OnAppearing()
    {
        _telemetryService.RecordBreadcrumb("Logout page opened");

        WebViewLogout.Navigated += WebViewLogout_Navigated;
        WebViewLogout.ChangeTheme(ThemeService.Instance.SelectedTheme);
        ThemeService.Instance.PropertyChanged += ThemeServiceChanged;

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _telemetryService.RecordBreadcrumb("Logout page closed");

        WebViewLogout.Navigated -= WebViewLogout_Navigated;
        ThemeService.Instance.PropertyChanged -= ThemeServiceChanged;

        base.OnDisappearing();

        // prevent memory leaks, etc.
        WebViewLogout.HandlePlatformViewDispose();
    }

    private void ThemeServiceChanged(object? sender, PropertyChangedEventArgs e)
    {
        WebViewLogout.ChangeTheme(ThemeService.Instance.SelectedTheme);
    }

    private async void WebViewLogout_Navigated(object? sender, WebNavigatedEventArgs e)
    {
        // Unlike the login page, a failure is only recorded and the page stays as it is.
        if (e.Result == WebNavigationResult.Failure)
        {
            _telemetryService.RecordEvent("LogoutWebView-NavigationFailed",
                new()
                {
                    { "url", e.Url},
                    {"source", e.Source?.ToString() ?? string.Empty}
                });
            return;
        }

        // The comparison ignores case. The sign-out URL itself begins with _rootUrl, so it matches
        // here, as does any later page under the root.
        if (e.Url.StartsWith(_rootUrl, StringComparison.InvariantCultureIgnoreCase))
        {
            // The steps run in sequence: unregister, then clear the session, then restart. An
            // exception from an earlier await would skip the steps after it.
            await _pushNotificationService.UnregisterDeviceAsync();
            _authenticationService.ClearUserSessionData();

            await _app.StartAsync();
        }
    }
}
