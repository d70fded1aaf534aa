/*
 * Shows a no-internet page that logs breadcrumbs when it opens, closes or is refreshed, and on
 * refresh restarts the app behind a splash page once internet access is back.
 */
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native;

public partial class NoNetworkPage : ContentPage
{
    private readonly ITelemetryService _telemetryService;
    private static App _app => (App)App.Current;

    public NoNetworkPage()
    {
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
        InitializeComponent();
    }

    async void OnRefreshClicked(object? sender, EventArgs e)
    {
        _telemetryService.RecordBreadcrumb("No network page refresh button clicked");

        // Any other access level, such as local or constrained, keeps the user here.
        if (Connectivity.Current.NetworkAccess == NetworkAccess.Internet)
        {
            // Swapped in before awaiting StartAsync, so the splash shows while startup runs.
            _app.MainPage = new SplashPage();
            await _app.StartAsync();
        }
    }

    protected override void OnAppearing()
    {
        _telemetryService.RecordBreadcrumb("No network page opened");
        base.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        _telemetryService.RecordBreadcrumb("No network page closed");
        base.OnDisappearing();
    }
}
