/*
 * Drives the app's start-up screens: a splash page first, then a no-network page, the login page
 * or, with a valid session, the shell around the main web page. StartAsync checks connectivity and
 * InitializeAsync checks the stored session. FinalizeInitializationAsync then loads the user,
 * registers the device for push, initializes navigation and swaps in the shell; a failure there
 * clears the session and starts over. Routes from deeplink and push messages go through
 * NavigateToRouteAsync, which holds one pending route until the shell exists. On resume, a refresh
 * request stored in preferences reloads the web view.
 */
using System.Net;
using CommunityToolkit.Mvvm.Messaging;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Notifications;
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Native;

public partial class App : Application
{
    private readonly ITelemetryService _telemetryService;
    private readonly AuthenticationService _authenticationService;
    private readonly PushNotificationService _pushNotificationService;
    private readonly DeeplinkService _deeplinkService;
    private readonly NavigationViewModel _navigationViewModel;
    private readonly CookieContainer _cookieContainer;
    private readonly IConfiguration _configuration;

    /// <summary>
    /// A route from a link or notification that came before the main page existed; it is opened
    /// once the main page is shown.
    /// </summary>
    private string? _pendingRoute;

    public App(
        ITelemetryService telemetryService,
        AuthenticationService authenticationService,
        PushNotificationService pushNotificationService,
        DeeplinkService deeplinkService,
        NavigationViewModel navigationViewModel,
        CookieContainer cookieContainer,
        IConfiguration configuration)
    {
        _telemetryService = telemetryService;
        _authenticationService = authenticationService;
        _pushNotificationService = pushNotificationService;
        _deeplinkService = deeplinkService;
        _navigationViewModel = navigationViewModel;
        _cookieContainer = cookieContainer;
        _configuration = configuration;

        InitializeComponent();
        _telemetryService.Configure();

        UserAppTheme = ThemeService.Instance.SelectedTheme.AppTheme;
        // Any property change of the theme service re-reads the selected theme, so the app theme
        // follows it while the app runs.
        ThemeService.Instance.PropertyChanged += (_, _) => UserAppTheme = ThemeService.Instance.SelectedTheme.AppTheme;

        // The handlers get the app as an argument rather than capturing this, so the weak
        // registration does not keep it alive; a link with no matching entry gives a null route,
        // which opens nothing.
        WeakReferenceMessenger.Default.Register<App, NavigateFromDeeplink>(this,
            async (app, message) => await app.NavigateToRouteAsync(app._deeplinkService.GetInternalPath(message.DeeplinkPublicPath)));
        WeakReferenceMessenger.Default.Register<App, NavigateFromPushNotification>(this,
            async (app, message) => await app.HandlePushNotificationAsync(message.NotificationCategory));

        MainPage = new SplashPage();
    }

    protected override async void OnStart()
    {
        base.OnStart();
        await StartAsync();
    }

    /// <summary>
    /// Reloads the main web view when a background update asked for a refresh after the last one,
    /// unless the page asks to stay as it is.
    /// </summary>
    protected override void OnResume()
    {
        base.OnResume();

        // A missing value reads as DateTime.MinValue, so nothing reloads before a first request is
        // stored, and a first request is always later than a missing last refresh.
        var refreshRequestedAt = Preferences.Default.Get(Constants.RequireWebViewRefresh, DateTime.MinValue);
        var lastRefreshAt = Preferences.Default.Get(Constants.LastWebViewForceRefreshDate, DateTime.MinValue);
        if (refreshRequestedAt > lastRefreshAt && MainPage is AppShell appShell && !appShell.MainPage.HasToStayOnPage())
        {
            _telemetryService.RecordBreadcrumb("Web view refreshed on resume");
            appShell.MainPage.AppWebViewReload();
            // Stores the reload time so the same request does not reload again on the next resume.
            Preferences.Default.Set(Constants.LastWebViewForceRefreshDate, DateTime.UtcNow);
        }
    }

    public async Task StartAsync()
    {
        if (Connectivity.Current.NetworkAccess != NetworkAccess.Internet)
        {
            MainPage = new NoNetworkPage();
            return;
        }

        // A splash page already shown is kept so its exit animation can run later; any other page,
        // such as the no-network page, is replaced by a new splash page.
        if (MainPage is not SplashPage)
        {
            MainPage = new SplashPage();
        }

        await InitializeAsync();
    }

    public async Task InitializeAsync()
    {
        if (!_authenticationService.HasValidAuthenticationCookie())
        {
            MainPage = new LoginPage(_cookieContainer, _authenticationService, _configuration);
            return;
        }

        try
        {
            await FinalizeInitializationAsync();
        }
        catch (Exception exception)
        {
            // The session is cleared there before starting over, so the retry shows the login page
            // (or the no-network page) rather than calling the portal again.
            await HandleLoginException(exception);
        }
    }

    /// <summary>
    /// Needs a valid session; any failure throws to the caller.
    /// </summary>
    public async Task FinalizeInitializationAsync()
    {
        var user = await _authenticationService.GetUserInfoAsync();
        _telemetryService.SetUserContext(user.TenantId, user.EmployeeId);
        await _pushNotificationService.RegisterDeviceAsync(user);
        await _navigationViewModel.Initialize();

        if (MainPage is SplashPage splashPage)
        {
            await splashPage.RunExitAnimations();
        }

        MainPage = new AppShell(new MainPage(_cookieContainer, _pushNotificationService, _authenticationService, _configuration, _navigationViewModel));

        // The pending route is taken and cleared before navigating so it opens once; a null route
        // returns at once.
        var pendingRoute = _pendingRoute;
        _pendingRoute = null;
        await NavigateToRouteAsync(pendingRoute);
    }

    public async Task HandleLoginException(Exception exception)
    {
        _telemetryService.RecordException(exception);
        await MainPage.DisplayAlert(AppResources.Label_Error, AppResources.Label_DefaultErrorMessage, AppResources.Label_Close);

        _authenticationService.ClearUserSessionData();
        await StartAsync();
    }

    /// <summary>
    /// A notification without a category is a plain launch and opens nothing.
    /// </summary>
    private async Task HandlePushNotificationAsync(string? category)
    {
        if (category is null)
        {
            return;
        }

        var configurations = await _pushNotificationService.GetPushNotificationConfigurationAsync();
        // An unknown category finds no configuration, giving a null path that opens nothing.
        await NavigateToRouteAsync(configurations.FirstOrDefault(configuration => configuration.Category == category)?.Path);
    }

    private async Task NavigateToRouteAsync(string? route)
    {
        if (string.IsNullOrEmpty(route))
        {
            return;
        }

        if (MainPage is AppShell appShell)
        {
            await appShell.MainPage.HandleNavigationFromExternalLink(route);
        }
        else
        {
            // Only the latest route waits; an earlier pending one is overwritten.
            _pendingRoute = route;
        }
    }
}
