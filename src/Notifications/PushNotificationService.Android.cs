/*
 * Supplies the Android push channel for the notification hub installation. The channel is a
 * Firebase Cloud Messaging token, read from Preferences when cached and otherwise requested from
 * Firebase and then cached. Token lookup retries with short blocking waits and throws when no
 * token appears, which stops the installation create in the shared registration flow.
 */
using Microsoft.Azure.NotificationHubs.Messaging;
using Firebase.Messaging;
using Java.Lang;
using Microsoft.Maui.Storage;
using Exception = System.Exception;
using Microsoft.Azure.NotificationHubs;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Services;
using System.Net.Http;
using System.Net.Http.Json;
using System.Collections.Generic;
using CYVANO.JobApp.Native.Extensions;
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Native.Notifications;

public partial class PushNotificationService
{
    private const string FcmTokenKey = "FcmToken";

    private static partial string? GetInstallationPushChannel() => TryGetFcmToken();

    /// <summary>
    /// Makes one lookup plus up to five retries, each after a 500 ms sleep on the calling thread,
    /// so a missing token costs about 2.5 seconds before the exception; RetryCount in telemetry
    /// runs from 0 to 4.
    /// </summary>
    private static string? TryGetFcmToken()
    {
        var telemetryService = ServiceProviderHelper.GetService<Telemetry.ITelemetryService>();
        var token = GetFCMToken();
        for (int i = 0; string.IsNullOrWhiteSpace(token) && i < 5; i++, token = GetFCMToken())
        {
            telemetryService.RecordEvent("AzureDeviceInstallation_WaitingForFCMToken", new Dictionary<string, object> { { "RetryCount", i } });
            System.Threading.Thread.Sleep(500);
        }

        if (string.IsNullOrWhiteSpace(token))
        {
            telemetryService.RecordEvent("AzureDeviceInstallation_SkippingDueToMissingFCMToken");
            throw new System.InvalidOperationException("Could not retrieve FCM token for device");
        }

        return token;
    }

    private static string? GetFCMToken()
    {
        var telemetryService = ServiceProviderHelper.GetService<Telemetry.ITelemetryService>();
        // A cached token is returned as is without asking Firebase; only a blank entry triggers a
        // request, whose result is then cached.
        var preferencesToken = Preferences.Get(FcmTokenKey, null);

        string? registrationToken = preferencesToken;

        if (string.IsNullOrWhiteSpace(preferencesToken))
        {
            telemetryService.RecordEvent("AzureDeviceInstallation_GetFCMTokenFromFirebaseService");
            try
            {
                registrationToken = FirebaseMessaging.Instance.GetToken().Result.ToString();
                PushNotificationService.SetFCMToken(registrationToken);
            }
            catch (IllegalStateException e)
            {
                // Only IllegalStateException is caught; the method then returns the blank cached
                // value, so the retry loop tries again.
                telemetryService.RecordException(e);
            }
        }
        else
        {
            telemetryService.RecordEvent("AzureDeviceInstallation_ReadFCMTokenFromPreferences");
        }      
        return registrationToken;
    }

    public static void SetFCMToken(string token)
    {
        Preferences.Set(FcmTokenKey, token);
    }
}
