/*
 * Android launcher activity. It colors the navigation bar, asks for notification permission where
 * required, creates the notification channel, and turns intents into messenger messages. An intent
 * with data sends its last path segment as NavigateFromDeeplink; any other intent sends its
 * Category extra as NavigateFromPushNotification. With SingleTop launch mode, a new intent for the
 * running activity arrives in OnNewIntent, which OnCreate also calls for the launching intent.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using CommunityToolkit.Mvvm.Messaging;
using CYVANO.JobApp.Native.Platforms.Android.Notifications;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;
using System.Linq;
using Android.Graphics;
using AndroidColor = Android.Graphics.Color;

namespace CYVANO.JobApp.Native.Platforms.Android;

[Activity(Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait,
    ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
[IntentFilter(
    new[] { Intent.ActionView },
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable },
    DataSchemes = new[] { AppConstants.CustomAppDomainScheme },
    DataPath = "/"
)]
public class MainActivity : MauiAppCompatActivity
{
    private readonly ITelemetryService _telemetryService;

    public MainActivity()
    {
        _telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
    }

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        Window?.SetNavigationBarColor(AndroidColor.ParseColor("#001E50"));
        
        base.OnCreate(savedInstanceState);

        // Versions below API 33 have no runtime notification permission, so they skip the request.
        if (OperatingSystem.IsAndroidVersionAtLeast(33) && ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.PostNotifications) != Permission.Granted)
        {
            ActivityCompat.RequestPermissions(this, new[] { global::Android.Manifest.Permission.PostNotifications }, 0);
        }

        // Creating a channel with an existing ID does not add a second channel, so this can run on
        // each create.
        CreateNotificationChannel();
        OnNewIntent(Intent);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);

        if (intent is null)
            return;
        
        // Data wins, so a link never also sends a push message; e.g. a link ending in /jobs/42
        // sends "42".
        if (intent.Data?.ToString() is not null)
        {
            var url = new Uri(intent.Data.ToString());
            WeakReferenceMessenger.Default.Send(new NavigateFromDeeplink(url.Segments.Last()));
            return;
        }
        
        // Null when the intent has no such extra, as for a plain launch from the launcher.
        var category = intent.GetStringExtra("Category");
        WeakReferenceMessenger.Default.Send(new NavigateFromPushNotification(category));
    }

    private void CreateNotificationChannel()
    {
        try
        {
            var notificationManager = GetSystemService(NotificationService) as NotificationManager;
            notificationManager!.CreateNotificationChannel(
                new NotificationChannel(
                    NotificationChannelId,
                    AppResources.AppName,
                    NotificationImportance.Default
                )
            );
        }
        catch (Exception e)
        {
            _telemetryService.RecordException(e);
        }
    }

    public const string NotificationChannelId = "com.rrwfm.jobApp.notificationChannel";
}
