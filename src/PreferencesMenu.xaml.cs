/*
 * Records telemetry breadcrumbs when the page opens, closes or sees a theme change, tints the
 * status bar to the current system theme, and pops the page when the back icon is tapped. The
 * theme handler is only subscribed while the page is visible.
 */
using CYVANO.JobApp.Native.Components;
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native;

public partial class PreferencesMenu : ContentPage
{
	private readonly ITelemetryService _telemetryService;

	public PreferencesMenu()
	{
		_telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();

		InitializeComponent();
	}

	protected override void OnAppearing()
	{
		_telemetryService.RecordBreadcrumb("Preferences menu opened");

		// Removed again in OnDisappearing, so a hidden page no longer reacts to app-wide theme
		// changes.
		Application.Current!.RequestedThemeChanged += OnThemeChanged;

		var backTap = new TapGestureRecognizer
		{
			Command = BackCommand
		};

		// The page can appear more than once; one recognizer is kept, so a tap pops one page.
		if (BackIcon.GestureRecognizers.Count == 0)
			BackIcon.GestureRecognizers.Add(backTap);

		// Applies the current theme right away, because the event only fires on later changes.
		SetComponentsTheme(Application.Current!.RequestedTheme);

		base.OnAppearing();
	}

    protected override void OnDisappearing()
    {
		_telemetryService.RecordBreadcrumb("Preferences menu closed");

		Application.Current!.RequestedThemeChanged -= OnThemeChanged;

		base.OnDisappearing();
    }

    private void OnThemeChanged(Object? sender, AppThemeChangedEventArgs e)
    {
        _telemetryService.RecordBreadcrumb("OnThemeChanged raised");

        SetComponentsTheme(e.RequestedTheme);
    }

    private void SetComponentsTheme(AppTheme theme)
    {
		this.SetStatusBarColor(theme);
    }

    /// <summary>
    /// Each read builds a new Command; the parameter is ignored and PopAsync removes the top page.
    /// </summary>
    public Command<PreferencesMenu> BackCommand => new Command<PreferencesMenu>(async (preferencesMenu) =>
    {
        await Navigation.PopAsync();
    });
}
