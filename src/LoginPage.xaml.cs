/*
 * Shows the sign-in web page in a WebView and follows its navigation to detect when login has
 * finished. When navigation to the sign-in URL completes, the shared cookie container is attached
 * and the root URL is requested. When navigation to the root URL completes, the WebView is
 * blanked, the app's main page becomes the splash page, and the post-login flow runs. Navigation
 * and theme handlers are attached in OnAppearing and removed in OnDisappearing. Privacy-policy
 * links are sent to the system browser rather than shown in the WebView.
 */
using System.ComponentModel;
using System.Net;

using Microsoft.Extensions.Configuration;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native;

public partial class LoginPage : ContentPage
{
    private readonly CookieContainer _cookieContainer;
    private readonly AuthenticationService _authenticationService;
    private readonly ITelemetryService _telemetryService;
    private readonly string _rootUrl;
    private readonly string _rootUrlSignin;

    /// <summary>
    /// A direct cast, so this throws if Application.Current is not an App.
    /// </summary>
    private static App _app => (App)Application.Current!;

    public LoginPage(CookieContainer cookieContainer, AuthenticationService authenticationService, IConfiguration configuration)
    {
        _cookieContainer = cookieContainer;
        _authenticationService = authenticationService;
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
        _rootUrl = configuration.GetRootUrl();
        // This is plain string concatenation, and the Navigated handler matches against the
        // result, so it must stay in step with _rootUrl.
        _rootUrlSignin = _rootUrl + "/signin";

        InitializeComponent();
        WebViewLogin.Source = _rootUrlSignin;
    }

    protected override void OnAppearing()
    {
        _telemetryService.RecordBreadcrumb("Login page opened");

        // These subscriptions are paired with removals in OnDisappearing. ThemeService.Instance is
        // static, so a missed removal would keep this page referenced.
        WebViewLogin.Navigating += WebViewLogin_Navigating;
        WebViewLogin.Navigated += WebViewLogin_Navigated;
        // This applies the current theme at once, because PropertyChanged only reports later
        // changes.
        WebViewLogin.ChangeTheme(ThemeService.Instance.SelectedTheme);
        ThemeService.Instance.PropertyChanged += ThemeServiceChanged;

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _telemetryService.RecordBreadcrumb("Login page closed");

        WebViewLogin.Navigating -= WebViewLogin_Navigating;
        WebViewLogin.Navigated -= WebViewLogin_Navigated;
        ThemeService.Instance.PropertyChanged -= ThemeServiceChanged;

        base.OnDisappearing();

        // prevent memory leaks, etc.
        WebViewLogin.HandlePlatformViewDispose();
    }

    private async void WebViewLogin_Navigating(object? sender, WebNavigatingEventArgs e)
    {
        if (e.Url.Contains("privacy-policy-rrjobapp"))
        {
            // Cancelling stops the WebView from loading the page, and Launcher opens it outside
            // the app instead.
            e.Cancel = true;
            await Launcher.OpenAsync(e.Url);

            return;
        }
    }

    private async void WebViewLogin_Navigated(object? sender, WebNavigatedEventArgs e)
    {
        if (e.Result == WebNavigationResult.Failure)
        {
            _telemetryService.RecordEvent("LoginWebView-NavigationFailed",
                new()
                {
                    { "url", e.Url},
                    {"source", e.Source?.ToString() ?? string.Empty}
                });

            // On any failed navigation, login is abandoned and the whole main page is replaced.
            _app.MainPage = new NoNetworkPage();

            return;
        }

        // If a privacy-policy URL does finish loading in the WebView, it steps back to the
        // previous page.
        if (e.Url.Contains("privacy-policy-rrjobapp"))
        {
            WebViewLogin.GoBack();

            return;
        }

        // Cookies is set before Source, so the container is in place for the root request. The
        // Navigated event that follows for the root URL takes the next branch.
        if (e.Url.Compare(_rootUrlSignin))
        {
            WebViewLogin.Cookies = _cookieContainer;
            WebViewLogin.Source = _rootUrl;
        }
        else if (e.Url.Compare(_rootUrl))
        {
            // This is no longer the login page, so we need to unhook the event to avoid re-entrancy
            WebViewLogin.Navigated -= WebViewLogin_Navigated;

            // IMPORTANT:
            // Important to configure a blank WebView after logging in.
            // Failure to do this will cause the application to crash
            //  on reconnecting to the network if the WebView is still active.
            WebViewLogin.Source = new HtmlWebViewSource()
            {
                Html = "<HTML><BODY></BODY></HTML>"
            };

            // Change the root page to splash screen, we want an updated user info in flyout.
            _app.MainPage = new SplashPage();

            // This is awaited after MainPage is swapped, so the splash page shows while the cookie
            // conversion and initialization run.
            await HandlePostLoginFlow();
        }
    }

    private void ThemeServiceChanged(object? sender, PropertyChangedEventArgs e)
    {
        WebViewLogin.ChangeTheme(ThemeService.Instance.SelectedTheme);
    }

    /// <summary>
    /// The cookie conversion finishes before initialization starts. An exception from either step
    /// goes to App.HandleLoginException instead of escaping the async void caller.
    /// </summary>
    private async Task HandlePostLoginFlow()
    {
        try
        {
            await _authenticationService.ConvertIdentityCookieToPublicationCookie();
            await _app.FinalizeInitializationAsync();
        }
        catch (Exception ex)
        {
            await _app.HandleLoginException(ex);
        }
    }

    protected override bool OnBackButtonPressed()
    {
        if (WebViewLogin.CanGoBack)
        {
            WebViewLogin.GoBack();
            // Returning false via the base call lets the default back handling leave the page.
            return true; // Stay on this page since we're navigating back within webview
        }

        return base.OnBackButtonPressed();
    }
}
