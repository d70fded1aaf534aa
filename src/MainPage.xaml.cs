using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Networking;
using System.Net;
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using ActionType = CYVANO.JobApp.Native.Models.ActionType;
using CYVANO.JobApp.Native.Controls;
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Notifications;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Telemetry;

#if ANDROID
using Android.Webkit;
#endif
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace CYVANO.JobApp.Native;

public partial class MainPage : ContentPage
{
    private readonly CookieContainer _cookieContainer;
    private readonly PushNotificationService _pushNotificationService;
    private readonly AuthenticationService _authenticationService;
    private readonly IConfiguration _configuration;
    private readonly ITelemetryService _telemetryService;

    private string _routeToNavigateToAfterAppWebViewLoaded;

    private static App _app => (App)Application.Current!;
    private Uri _currentUrl;
    private NavigationViewModel viewModel => (NavigationViewModel)BindingContext;

    private const string CheckSingleSpaScript = "(function(){ return typeof singleSpaNavigate !== 'undefined'; })()";
    private const string SingleSpaAvailabilityLog = "Could not determine singleSpa availability - retrying: {retryCount}";

    private readonly ILogger<MainPage> _logger;
    private const int MaxSingleSpaAvailabilityChecks = 10;
    private string _currentRoute = "";

    public MainPage(
        CookieContainer cookieContainer,
        PushNotificationService pushNotificationService,
        AuthenticationService authenticationService,
        IConfiguration configuration,
        NavigationViewModel navigationViewModel)
    {
        _cookieContainer = cookieContainer;
        _pushNotificationService = pushNotificationService;
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
        _logger = ServiceProviderHelper.GetService<ILogger<MainPage>>();
        _authenticationService = authenticationService;
        _configuration = configuration;
        InitializeComponent();
        BindingContext = navigationViewModel;
#if DEBUG && ANDROID
        Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif
        AppWebView.Cookies = _cookieContainer;
        AppWebView.Source = configuration.GetRootUrl();
        AppWebView.ChangeTheme(ThemeService.Instance.SelectedTheme);
    }

    protected override void OnAppearing()
    {
        _telemetryService.RecordBreadcrumb("Main page opened");
        AppWebView.Cookies = _cookieContainer;
        AppWebView.Navigating += HandleAppWebViewNavigating;
        AppWebView.Navigated += HandleAppWebViewNavigated;
        AppWebView.Loaded += HandleAppWebViewLoaded;
        AppWebView.UrlUpdated += HandleAppWebViewUrlUpdated;
        AppWebView.ChangeTheme(ThemeService.Instance.SelectedTheme);
        ThemeService.Instance.PropertyChanged += HandleThemePropertyChanged;
        Application.Current.RequestedThemeChanged += OnThemeChanged;
        SetComponentsTheme(Application.Current.RequestedTheme);

        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _telemetryService.RecordBreadcrumb("Main page closed");
        AppWebView.Navigating -= HandleAppWebViewNavigating;
        AppWebView.Navigated -= HandleAppWebViewNavigated;
        AppWebView.Loaded -= HandleAppWebViewLoaded;
        AppWebView.UrlUpdated -= HandleAppWebViewUrlUpdated;
        ThemeService.Instance.PropertyChanged -= HandleThemePropertyChanged;
        Application.Current.RequestedThemeChanged -= OnThemeChanged;
        base.OnDisappearing();
    }

    private void HandleThemePropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        AppWebView.ChangeTheme(ThemeService.Instance.SelectedTheme);
    }

    protected override bool OnBackButtonPressed()
    {
        _telemetryService.RecordBreadcrumb("Back button pressed");
        if (viewModel.ShowNavigation)
        {
            viewModel.ToggleNavigation();
            return true;
        }

        if (AppWebView.CanGoBack)
        {
            AppWebView.GoBack();
            return true;
        }

        return base.OnBackButtonPressed();
    }

    public void AppWebViewReload()
    {
        AppWebView.Reload();
        AppWebView.ChangeTheme(ThemeService.Instance.SelectedTheme);
    }

    public void AppWebViewClearCache()
    {
        AppWebView?.ClearWebViewCache();
    }

    private async void HandleAppWebViewLoaded(object sender, EventArgs e)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(_routeToNavigateToAfterAppWebViewLoaded))
            {
                await HandleNavigationActionAsync(_routeToNavigateToAfterAppWebViewLoaded);
                _routeToNavigateToAfterAppWebViewLoaded = null;
            }
        }
        catch (Exception exception)
        {
            _telemetryService.RecordException(exception);
            throw;
        }
    }

    private async void HandleTabBarItemTapped(object sender, EventArgs e)
    {
        try
        {
            if (e is TappedEventArgs tapEvent)
            {
                if (tapEvent.Parameter is NavigationItemViewModel navigationItem)
                {
                    if (navigationItem.IsNavigationButton)
                    {
                        viewModel.ToggleNavigation();
                    }
                    else
                    {
                        await HandleNavigationActionAsync(navigationItem.Route);
                    }
                }
            }
        }
        catch (Exception exception)
        {
            _telemetryService.RecordException(exception);
            throw;
        }
    }

    private async void HandleNavigationItemTapped(object sender, EventArgs e)
    {
        try
        {
            if (e is ItemTappedEventArgs eventArgs)
            {
                if (eventArgs.Item is NavigationItemViewModel navigationItem)
                {
                    _telemetryService.RecordBreadcrumb("Navigation menu navigation item tapped", new Dictionary<string, object>()
                    {
                        { "item", navigationItem.Title },
                    });

                    await HandleNavigationActionAsync(navigationItem.Route);
                }
            }
        }
        catch (Exception exception)
        {
            _telemetryService.RecordException(exception);
            throw;
        }
    }

    public async Task HandleNavigationFromExternalLink(string route)
    {
        try
        {
            if (string.IsNullOrEmpty(route))
            {
                return;
            }

            if (viewModel.NavigationItems.Any(navItem => route.StartsWith(navItem.Route))
                || route == "/")
            {
                _telemetryService.RecordBreadcrumb($"HandleNavigationFromExternalLink:isKnownRoute. Current:({_currentRoute})|Route:({route})");
                if (_currentRoute == route && route != "/")
                {
                    // The webview does not need a single-spa navigation to a route that is the current one,
                    // however navigating to the root webview route disables the native mob app navigation buttons.
                    // To resolve this inconsistent behaviour, from link the root route is used in order
                    // to let the wev app reset the current route
                    var rootMenuItem = viewModel.TabBarItems.FirstOrDefault(x => x.IsHomeItem);
                    var rootRoute = rootMenuItem?.Route ?? "/";
                    await HandleSingleSpaNavigateRequest(rootRoute);
                    await HandleSingleSpaNavigateRequest(route);
                    return;
                }

                await HandleNavigationActionAsync(route);
            }
        }
        catch (Exception exception)
        {
            _telemetryService.RecordException(exception);
            throw;
        }
    }

    private async Task HandleNavigationActionAsync(string route)
    {
        if (string.IsNullOrEmpty(route))
        {
            return;
        }

        if (viewModel.ShowNavigation)
        {
            viewModel.ToggleNavigation();
        }

        await TriggerWebViewNavigationAsync(route);
        viewModel.UpdateActiveTabBarItem(route);
    }

    private async Task<string> HandleSingleSpaNavigateRequest(string route)
    {
        _telemetryService.RecordBreadcrumb($"HandleSingleSpaNavigateRequest. Route: {route}");

        // Sometimes the webview is not yet ready to accept JS commands.
        // Trying to execute JS command might throw an exception,
        // or the command could return some unexpected string value.
        bool singleSpaIsAvailable = false;
        int retryCount = 0;
        while (!singleSpaIsAvailable && retryCount < MaxSingleSpaAvailabilityChecks)
        {
            try
            {
                singleSpaIsAvailable = await TryDetermineSingleSpaAvailable();
                if (!singleSpaIsAvailable)
                {
                    _telemetryService.RecordBreadcrumb($"Retrying SingleSpaAvailableCheck. Count: {retryCount}");
                    await Task.Delay(500);
                    retryCount++;
                }
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, SingleSpaAvailabilityLog, retryCount);
                retryCount++;
                _telemetryService.RecordBreadcrumb($"Exception SingleSpaAvailableCheck. Count: {retryCount}");

                if (retryCount == MaxSingleSpaAvailabilityChecks)
                {
                    _telemetryService.RecordException(e);
                }

                await Task.Delay(500);
            }
        }

        if (!singleSpaIsAvailable)
        {
            _telemetryService.RecordEvent("HandleSingleSpaNavigateRequest_SingleSpaNotAvailable", new Dictionary<string, object>()
            {
                { "route", route }
            });
        }

        _telemetryService.RecordBreadcrumb("Single spa navigation", new Dictionary<string, object>()
        {
            { "route", route },
        });

        return await AppWebView.EvaluateJavaScriptAsync($"(function(){{ singleSpaNavigate({JsonSerializer.Serialize(route)}); }})()");
    }

    private async Task<bool> TryDetermineSingleSpaAvailable()
    {
        string isSingleSpaAvailableString = await AppWebView.EvaluateJavaScriptAsync(CheckSingleSpaScript);
        return string.Equals(isSingleSpaAvailableString, bool.TrueString, StringComparison.InvariantCultureIgnoreCase);
    }

    private async Task TriggerWebViewNavigationAsync(string route)
    {
        // The webview might not be loaded if the app Mainpage was not recreated (first time init or login/logout).
        // Firing navigation before webview is loaded may lead to the app being stuck in the webview loading state.
        if (!AppWebView.IsLoaded)
        {
            _telemetryService.RecordBreadcrumb("TriggerWebViewNavigationAsync: AppWebViewNotLoaded");
            _routeToNavigateToAfterAppWebViewLoaded = route;
            return;
        }

        if (_currentRoute == route || string.IsNullOrWhiteSpace(route))
        {
            _telemetryService.RecordBreadcrumb("TriggerWebViewNavigationAsync: OnCurrentRoute / UndefinedRoute");
            return;
        }

        _currentRoute = route;

        if (!HasNetworkConnection())
        {
            _telemetryService.RecordBreadcrumb("TriggerWebViewNavigationAsync: HasNoNetworkConnection");
            HandleWebViewDisconnected();
        }
        else
        {
            await HandleSingleSpaNavigateRequest(route);
        }
    }

    private void HandleAppWebViewNavigated(object sender, WebNavigatedEventArgs e)
    {
        if (e.Result != WebNavigationResult.Success && !HasNetworkConnection())
        {
            HandleWebViewDisconnected();
            return;
        }

        if (e.Result == WebNavigationResult.Failure)
        {
            _telemetryService.RecordEvent("WebView-NavigationFailed", new Dictionary<string, object>()
            {
                { "url", e.Url },
                { "source", e.Source?.ToString() ?? string.Empty },
            });
            _app.MainPage = new NoNetworkPage();
            return;
        }
    }

    private async void HandleAppWebViewNavigating(object sender, WebNavigatingEventArgs e)
    {
        // With phone number authentication the webview is not presenting the login form
        // any longer, but it still calls the identity router.
        // If this router is still called while the user is logged in someting is wrong.
        // The app should check its authentication data. Possible outcomes:
        //  - valid authentication details -> app theme should be set
        //  - expired authentication details -> login page should be presented
        if (e.Url.Contains("/identity/") || e.Url.Contains("/jobapp-identity/"))
        {
            e.Cancel = true;
            _app.MainPage = new SplashPage();
            TrackCookieEventData("WebViewRedirectToLoginWhileLoggedIn");
            await _app.InitializeAsync();
            return;
        }

        if (!_authenticationService.HasValidAuthenticationCookie())
        {
            e.Cancel = true;
            _app.MainPage = new SplashPage();
            TrackCookieEventData("HasInvalidAuthenticationDataNavigating");
            await _app.InitializeAsync();
        }
    }

    private void TrackCookieEventData(string eventName)
    {
        var cookies = _cookieContainer.GetAllCookies();
        var internalExpiredCookies = cookies
            .Where(e => e.Name.StartsWith("jobapp-web-auth"))
            .Select(d => d.Name + " - E:" + d.Expired);
        var deviceInformation = DeviceInformationService.GetDeviceInformation();
        var operatingSystem = new
        {
            Name = deviceInformation.OperatingSystemName,
            Version = deviceInformation.OperatingSystemVersion,
        };
        var telemetryEvent = new Dictionary<string, object>
        {
            { "DeviceInfo", JsonSerializer.Serialize(operatingSystem) },
            { "InternalExpiredCookies", JsonSerializer.Serialize(internalExpiredCookies) },
        };
        _telemetryService.RecordEvent(eventName, telemetryEvent);
    }

    private async void HandleAppWebViewUrlUpdated(object sender, WebViewUrlUpdatedEventArgs e)
    {
        //With phone number authentication the webview is not presenting the login form
        // any longer, but it still calls the identity router.
        // If this router is still called while the user is logged in someting is wrong.
        // The app should check its authentication data. Possible outcomes:
        //  - valid authentication details -> app theme should be set
        //  - expired authentication details -> login page should be presented
        if (!_authenticationService.HasValidAuthenticationCookie())
        {
            _app.MainPage = new SplashPage();
            TrackCookieEventData("HasInvalidAuthenticationDataUrlUpdated");
            await _app.InitializeAsync();
            return;
        }

        if (Uri.TryCreate(e.Url, default(UriCreationOptions), out var uri))
        {
            _currentUrl = uri;
            var route = uri.AbsolutePath.Substring(1).Split('/')[0];
            // Do not remove: i.g. in the case a user wants to access /job/search, with route as /job
            if (route != null)
            {
                var updatedRoute = $"/{route}";
                viewModel.UpdateActiveTabBarItem(updatedRoute);
                _currentRoute = updatedRoute;
            }
        }
    }

    private async void HandleActionItemTapped(object sender, EventArgs e)
    {
        if (e is ItemTappedEventArgs eventArgs)
        {
            if (eventArgs.Item is ActionItem actionItem)
            {
                _telemetryService.RecordBreadcrumb("Navigation menu action item tapped", new Dictionary<string, object>()
                {
                    { "item", actionItem.Title },
                });

                switch (actionItem.Type)
                {
                    case ActionType.Preferences:
                        await Navigation.PushAsync(new PreferencesMenu());
                        break;
                    case ActionType.FAQ:
                        await OpenFaqInBrowser();
                        break;
                    case ActionType.Feedback:
                        await SendFeedbackMail();
                        break;
                    case ActionType.Logout:
                        if (_app.MainPage is AppShell appShell)
                        {
                            appShell.MainPage.AppWebViewClearCache();
                        }

                        GoToLogoutPage();
                        break;
                }
            }
        }
    }

    private void GoToLogoutPage()
    {
        if (!HasNetworkConnection())
        {
            _app.MainPage = new NoNetworkPage();
            return;
        }

        _app.MainPage = new LogoutPage(
            _cookieContainer,
            _pushNotificationService,
            _authenticationService,
            _configuration);
    }

    private async Task SendFeedbackMail()
    {
        bool confirmResult = await DisplayAlert(
            AppResources.Label_Feedback,
            AppResources.Label_FeedbackEmailConfirm,
            AppResources.Label_Yes,
            AppResources.Label_No);

        _telemetryService.RecordBreadcrumb("Feedback email confirmation", new Dictionary<string, object>()
        {
            { "confirmed", confirmResult.ToString() },
        });

        if (confirmResult)
        {
            bool sendResult = await EmailService.ComposeFeedbackMail();

            if (!sendResult)
            {
                await DisplayAlert(
                    AppResources.Label_Feedback,
                    AppResources.Label_FeedbackEmailFailed,
                    AppResources.Label_Close);
            }
        }
    }

    private static async Task OpenFaqInBrowser()
    {
        Uri uri = new Uri(AppResources.Faq_Url);
        await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
    }

    private static bool HasNetworkConnection()
    {
        return Connectivity.Current.NetworkAccess == NetworkAccess.Internet;
    }

    private static void HandleWebViewDisconnected()
    {
        _app.MainPage = new NoNetworkPage();
    }

    internal bool HasToStayOnPage() => _currentUrl?.Query.Contains("stayonpage=true") ?? false;

    private void OnThemeChanged(object sender, AppThemeChangedEventArgs e) { SetComponentsTheme(e.RequestedTheme); }
    private void SetComponentsTheme(AppTheme theme)
    {
        this.SetStatusBarColor(theme);
    }
}
