/*
 * Builds the MAUI app by registering fonts, embedded JSON settings, a custom web view handler,
 * HTTP clients and singleton services, then passes the built service provider to a static helper
 * before returning the app. The named HTTP client's primary handler uses the singleton cookie
 * container, so cookies from one response go out on later requests through that client.
 * LoadAppSettings runs inside the builder chain, so the configuration is filled before Build.
 */
using System.Globalization;
using System.Net;
using System.Reflection;
using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace CYVANO.JobApp.Native;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        _ = builder.UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .ConfigureFonts(fonts =>
            {
                fonts.AddFont("Montserrat-Regular.ttf", "MontserratRegular");
                fonts.AddFont("Montserrat-SemiBold.ttf", "MontserratSemiBold");
            })
            .LoadAppSettings()
            .ConfigureMauiHandlers(handlers =>
            {
                handlers.AddHandler<CYVANO.JobApp.Native.Controls.CustomWebView, CYVANO.JobApp.Native.Handlers.WebView.CustomWebViewHandler>();
            });

        _ = builder.Services.AddHttpClient("HttpClientWithCookieContainer", c =>
        {
            // The factory runs this delegate each time it creates this client, so the language and
            // device headers reflect the state at creation.
            c.DefaultRequestHeaders.Add("Accept-Language", CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            c.DefaultRequestHeaders.Add("x-DeviceInformation", CYVANO.JobApp.Native.Services.DeviceInformationService.GetDeviceInformationAsJson());
            c.DefaultRequestHeaders.Add("User-Agent", "rr-jobapp-native");

        }).ConfigurePrimaryHttpMessageHandler(sp =>
        {
            // Uses the New Relic plugin's handler when it returns one, else a plain
            // HttpClientHandler; either way the shared cookie container is attached next.
            var httpClientHandler = NewRelic.MAUI.Plugin.CrossNewRelic.Current.GetHttpMessageHandler() ?? new HttpClientHandler();
            httpClientHandler.CookieContainer = sp.GetRequiredService<CookieContainer>();
            return httpClientHandler;
        }).AddStandardResilienceHandler();
        // Registers the unnamed default client, which gets none of the headers, cookies or
        // resilience set above.
        _ = builder.Services.AddHttpClient();

        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Services.AuthenticationService>();
        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Services.DeviceInformationService>();
        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Services.NavigationService>();
        // A single instance for the app's lifetime, which the named client's handler resolves.
        _ = builder.Services.AddSingleton<System.Net.CookieContainer>();
        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Notifications.PushNotificationService>();
        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Services.DeeplinkService>();

        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Telemetry.ITelemetryService, CYVANO.JobApp.Native.Telemetry.NewRelicTelemetryService>();

        _ = builder.Services.AddSingleton<CYVANO.JobApp.Native.Models.NavigationViewModel>();

        var app = builder.Build();
        // Initialize the service provider helper with the application's service provider
        CYVANO.JobApp.Native.Services.ServiceProviderHelper.Initialize(app.Services);
        return app;
    }

    private static MauiAppBuilder LoadAppSettings(this MauiAppBuilder builder)
    {
        using var settingsStream = Assembly.GetExecutingAssembly()
            .GetManifestResourceStream("CYVANO.JobApp.Native.appsettings.json");
        using var debugSettingsStream = Assembly.GetExecutingAssembly()
        .GetManifestResourceStream("CYVANO.JobApp.Native.appsettings.Debug.json");

        // Build loads the streams at once, before the using disposes them at the end of this method.
        // The debug settings, where the build holds them, override the others.
        _ = builder.Configuration.AddJsonStream(settingsStream).Build();
        // GetManifestResourceStream returns null when the debug file isn't embedded, and then only
        // the base settings apply.
        if (debugSettingsStream is not null)
            _ = builder.Configuration.AddJsonStream(debugSettingsStream).Build();

        return builder;
    }
}
