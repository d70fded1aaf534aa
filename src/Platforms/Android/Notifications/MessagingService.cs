using System.Linq;
using Android.App;
using Android.Content;
using Android.Media;
using AndroidX.Core.App;
using Firebase.Messaging;
using Microsoft.Maui.Storage;
using CYVANO.JobApp.Native.Notifications;
using CYVANO.JobApp.Native.Resources.Strings;
using CYVANO.JobApp.Native.Services;
using CYVANO.JobApp.Native.Telemetry;

namespace CYVANO.JobApp.Native.Platforms.Android.Notifications;

[Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
public class MessagingService : FirebaseMessagingService
{
    public override void OnNewToken(string token)
    {
        base.OnNewToken(token);

        // If for some reason the OS passes us an empty token or whitespace, just ignore it.
        if (!string.IsNullOrWhiteSpace(token))
            PushNotificationService.SetFCMToken(token);
    }

    public override void OnMessageReceived(RemoteMessage? message)
    {
        if (message?.Data is null)
            return;

        // A message with "msg" is always shown as a notification, even if it also carries the
        // refresh trigger.
        if (message.Data.ContainsKey("msg"))
            SendNotification(message.Data);
        else if (message.Data.TryGetValue("trigger-web-view-refresh", out var triggerValue))
        {
            // A refresh message with an empty value is ignored.
            if (!string.IsNullOrWhiteSpace(triggerValue))
                HandleBackgroundUpdateNotification(message);
        }
    }

    #region Private Methods

    private static void HandleBackgroundUpdateNotification(RemoteMessage message)
    {
        var telemetryService = ServiceProviderHelper.GetService<ITelemetryService>();
        telemetryService.RecordEvent("BackgroundUpdateNotificationReceived", new Dictionary<string, object>{ { "Message Sent Time", message.SentTime.ToString() } });

        // Only a timestamp is stored; the web view refresh happens when other code reads this key.
        Preferences.Set(Constants.RequireWebViewRefresh, DateTime.UtcNow);
    }

    private void SendNotification(IDictionary<string, string> data)
    {
        using var intent = new Intent(this, typeof(MainActivity));
        // ClearTop with SingleTop sends the tap to the running MainActivity through OnNewIntent
        // and does not stack a new copy.
        intent.AddFlags(ActivityFlags.ClearTop);
        intent.AddFlags(ActivityFlags.SingleTop);
        // Every data key except "msg" becomes an extra; MainActivity reads "Category" from these.
        foreach (var key in data.Keys.Where(key => key != "msg"))
        {
            intent.PutExtra(key, data[key]);
        }

        // With the same request code, an existing PendingIntent that matches this intent is reused;
        // UpdateCurrent gives it this message's extras.
        using var pendingIntent = PendingIntent.GetActivity(this, PendingNotificationIntentRequestCode, intent, PendingIntentFlags.Immutable | PendingIntentFlags.UpdateCurrent);

        var notificationTitle = AppResources.AppName;
        var notificationBody = data["msg"];

        var bigTextStyle = new NotificationCompat.BigTextStyle();
        bigTextStyle.BigText(notificationBody);
        using var notificationBuilder = new NotificationCompat.Builder(this, MainActivity.NotificationChannelId)
            .SetAutoCancel(true)
            .SetSmallIcon(Resource.Mipmap.splash_screen_icon)
            .SetColor(GetColor(Resource.Color.colorPrimary))
            .SetColorized(true)
            .SetContentTitle(notificationTitle)
            .SetContentText(notificationBody)
            .SetPriority((int)NotificationPriority.Default)
            .SetStyle(bigTextStyle)
            .SetContentIntent(pendingIntent)
            .SetSound(RingtoneManager.GetDefaultUri(RingtoneType.Notification))
            .SetVibrate(new long[] { 200, 400, 100, 400 });
        var managerCompat = NotificationManagerCompat.From(this);
        // The id comes from the body text, so a second message with the same text replaces the
        // first notification and does not add another, also after the app was restarted.
        managerCompat.Notify(notificationBody.Aggregate(17, (hash, character) => unchecked(hash * 31 + character)), notificationBuilder.Build());
    }

    #endregion
    //The request code must be unique per data channel
    //https://firebase.google.com/docs/reference/unity/class/firebase/messaging/firebase-message-id#c_firebase_messaging_firebase_message_i-d-remoteMessageRequestCode
    //https://developer.android.com/reference/android/app/PendingIntent#getActivity(android.content.Context,%20int,%20android.content.Intent,%20int)
    private const int PendingNotificationIntentRequestCode = 42;
}
