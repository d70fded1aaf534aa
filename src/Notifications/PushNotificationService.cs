/*
 * Keeps this device registered with Azure Notification Hubs as one installation whose ID is a GUID
 * persisted in Preferences, tagged with a tenant and employee user tag and carrying a single
 * template in the device language. RegisterDeviceAsync removes any legacy registration first, then
 * deletes and recreates the installation; the platform part supplies the push channel and badge
 * clearing. Every hub call builds its own client from configuration, and a telemetry attribute
 * mirrors the installation ID while one exists. It also fetches the push notification
 * configuration list from the backend.
 */
using Microsoft.Azure.NotificationHubs;
using Microsoft.Azure.NotificationHubs.Messaging;
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Services;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;

namespace CYVANO.JobApp.Native.Notifications;

public partial class PushNotificationService
{
    /// <summary>
    /// Data key under which the template places the localized message text.
    /// </summary>
    public const string MessageKey = "msg";

    // Registration Id is used during the migration process in 2025.5 (preview) release to prevent double-registrations with Azure Notificationhubs.
    private const string RegistrationIdKey = "NotificationRegistrationId";
    private const string NotificationInstallationIdKey = "NotificationInstallationId";

    private const string TemplateName = "DalvoLioNotificationTemplate";

    private const string TelemetryInstallationIdAttributeName = "PushNotificationInstallationId";

    /// <summary>
    /// Expiration is computed at the moment of each registration, so every RegisterDeviceAsync call
    /// moves it 42 days ahead.
    /// </summary>
    private const int InstallationExpirationDays = 42;

    private readonly HttpClient _httpClient;
    private readonly IConfiguration _configuration;
    private readonly Telemetry.ITelemetryService _telemetryService;

    public PushNotificationService(IConfiguration configuration, IHttpClientFactory httpClientFactory, Telemetry.ITelemetryService telemetryService)
    {
        _configuration = configuration;
        _httpClient = httpClientFactory.CreateClient("HttpClientWithCookieContainer");
        _telemetryService = telemetryService;
    }

    /// <summary>
    /// Never throws: any failure, including a missing push channel while creating the installation,
    /// is recorded to telemetry, and in that case the installation deleted just before is not
    /// recreated.
    /// </summary>
    public async Task RegisterDeviceAsync(AuthenticationService.UserInfo userDetails)
    {
        try
        {
            // Migrate from old Azure Notificationhub registration (pre-regestered) (preview release 2025.5)
            var registrationId = Preferences.Get(RegistrationIdKey, null);
            // A stored legacy ID means this device was registered the old way; it is removed
            // before the installation is built.
            if (registrationId != null)
            {
                await UnregisterDeviceAsync(registrationId);
            }
            
            var installationId = GetNotificationInstallationID();

            // Deletes before creating so the installation is rebuilt from scratch with the current
            // language and token; a failed delete is only recorded. The delete drops the telemetry
            // attribute, so it is set again once the installation exists.
            await DeleteNotificationHubInstallation(installationId);
            await CreateOrUpdateNotificationHubInstallation(userDetails, installationId);
            _telemetryService.SetAttribute(TelemetryInstallationIdAttributeName, installationId);

            _telemetryService.RecordEvent("AzureDeviceInstallation_Successful");
        }
        catch (Exception ex)
        {
            _telemetryService.RecordException(ex);
        }
    }

    /// <summary>
    /// Removes the legacy registration, if any, and the installation, but keeps the stored
    /// installation ID, so a later registration reuses it; hub errors are recorded rather than
    /// thrown.
    /// </summary>
    public async Task UnregisterDeviceAsync()
    {
        var registrationId = Preferences.Get(RegistrationIdKey, null);
        await UnregisterDeviceAsync(registrationId);
        
        var installationId = Preferences.Get(NotificationInstallationIdKey, null);
        if (!string.IsNullOrEmpty(installationId))
        {
            await DeleteNotificationHubInstallation(installationId);
        }
    }
    
    /// <summary>
    /// Blank IDs return at once, which is how the public overload handles devices that never had a
    /// legacy registration.
    /// </summary>
    private async Task UnregisterDeviceAsync(string registrationId)
    {
        if (string.IsNullOrWhiteSpace(registrationId))
        {
            return;
        }
        
        var notificationHub = InitializeNotificationHub();
        try
        {
            // This is a temporary solution to migrate from the pre-registered azure notificationhub registration to the new mechanism.
            await notificationHub.DeleteRegistrationAsync(registrationId);
            Preferences.Remove(RegistrationIdKey);
        }
        catch (MessagingException e)
        {
            // On 40400 the stored ID is kept, so the next registration tries the delete again;
            // other hub errors drop it and are only logged, while non-hub exceptions keep it.
            if (e.Detail.ErrorCode == 40400) //ErrorCode not found: Successfully unregistered the user already
            {
                // Registration Not Found. Nothing to do, really, our job here is done
            } 
            else
            {
                _telemetryService.RecordEvent("AzureDeviceRegistration_SkippedUnregister", new Dictionary<string, object>
                {
                    {"RegistrationId", registrationId},
                    {"ErrorMessage", e.Message}
                });
                Preferences.Remove(RegistrationIdKey);
            }
        }
        catch (Exception e)
        {
            _telemetryService.RecordException(e);
        }
    }


    /// <summary>
    /// Returns an empty sequence when the status is not successful or the body is null; transport
    /// and JSON exceptions are not caught here. The Select is lazy, so mapping happens when the
    /// caller enumerates.
    /// </summary>
    public async Task<IEnumerable<PushNotificationConfiguration>> GetPushNotificationConfigurationAsync()
    {
        var rootUrl = _configuration.GetRootUrl();
        using var request = new HttpRequestMessage(HttpMethod.Get, $"{rootUrl}/push-notifications/configuration");
        using var response = await _httpClient.SendAsync(request);
        if (response.IsSuccessStatusCode)
        {
            var responseContent =
                await response.Content.ReadFromJsonAsync<PushNotificationConfigurationResponse>();
            if (responseContent is not null)
            {
                return responseContent.PushNotificationConfiguration
                    .Select(x => x.ToPushNotificationConfiguration());
            }
        }

        // Also reached on a success status with a null body, so StatusCode can read OK here.
        _telemetryService.RecordEvent("Notifications_FailedToRetrieveNotificationConfig",
            new Dictionary<string, object>
            {
                {"StatusCode", response.StatusCode.ToString()},
                {"ReasonPhrase", response.ReasonPhrase ?? "Unknown" }
            });
        return Enumerable.Empty<PushNotificationConfiguration>();
    }

    public void ClearBadgeNotification()
    {
        ClearBadge();
    }

    public static void PrepareDeviceForNotification()
    {
    }

    /// <summary>
    /// The telemetry attribute is removed only when the delete succeeds.
    /// </summary>
    private async Task DeleteNotificationHubInstallation(string installationId)
    {
        try
        {
            var notificationHub = InitializeNotificationHub();
            await notificationHub.DeleteInstallationAsync(installationId);
            _telemetryService.RemoveAttribute(TelemetryInstallationIdAttributeName);
        }
        catch (Exception e)
        {
            _telemetryService.RecordException(e);
        }
    }

    private async Task CreateOrUpdateNotificationHubInstallation(AuthenticationService.UserInfo userDetails, string installationId)
    {
        var expiration = DateTime.UtcNow.AddDays(InstallationExpirationDays);
        Dictionary<string, InstallationTemplate> templates = new Dictionary<string, InstallationTemplate>
        {
            {
                TemplateName,
                new InstallationTemplate
                {
                    Body = GetNotificationTemplate()
                }
            }
        };

       

        // The tenant and employee IDs fill placeholders 0 and 1 of the shared tag template;
        // invariant culture keeps number formatting independent of the device locale.
        string userId = string.Format(CultureInfo.InvariantCulture, PushNotificationConstants.UserIdTagTemplate, userDetails.TenantId, userDetails.EmployeeId);
        var platform = GetInstallationPlatform();

        var notificationHub = InitializeNotificationHub();
        // Reading PushChannel can throw on Android when no Firebase token arrives, so nothing is
        // sent to the hub in that case.
        var installation = new Installation
        {
            InstallationId = installationId,
            UserId = userDetails.EmployeeId.ToString(),
            PushChannel = GetInstallationPushChannel(),
            Platform = platform,
            ExpirationTime = expiration,
            Tags = new List<string> {userId},
            Templates = templates
        };
        await notificationHub.CreateOrUpdateInstallationAsync(installation);
    }
    
    /// <summary>
    /// Doubled braces become single braces after string.Format, and $(name) is a hub template
    /// expression replaced with that property of the sent notification. For a Dutch device
    /// GetNotificationTemplate yields {"message":{"data":{"msg":"$(MessageDutch)",
    /// "ScheduledWeekNumber":"$(ScheduledWeekNumber)", ...}}}.
    /// </summary>
    private static string GetPlatformSpecificNotificationTemplate() =>
        "{{\"message\":{{\"data\":{{\"{0}\":\"$({1})\", \"{2}\":\"$({2})\", \"{3}\":\"$({3})\", \"{4}\":\"$({4})\"}}}}}}";

    static partial void ClearBadge();
    private static partial string? GetInstallationPushChannel();

    private static NotificationPlatform GetInstallationPlatform()
    {
        return NotificationPlatform.FcmV1;
    }

    private static string GetNotificationTemplate()
    {
        // The language is fixed at registration time: a device on de-DE maps to MessageGerman, and
        // any language not listed, or the invariant culture, falls back to MessageEnglish. A
        // language change takes effect only on the next RegisterDeviceAsync.
        var messageBodyKey = CultureInfo.CurrentCulture.TwoLetterISOLanguageName switch
        {
            "nl" => "MessageDutch",
            "de" => "MessageGerman",
            "pt" => "MessagePortuguese",
            "es" => "MessageSpanish",
            "fr" => "MessageFrench",
            "uk" => "MessageUkrainian",
            "pl" => "MessagePolish",
            _ => "MessageEnglish"
        };
        return string.Format(CultureInfo.InvariantCulture, GetPlatformSpecificNotificationTemplate(),
            MessageKey, messageBodyKey, "ScheduledWeekNumber", "ScheduledYear", "Category");
    }

    /// <summary>
    /// Creates the ID once and persists it, so the device keeps one installation across launches;
    /// only a missing entry triggers a new GUID, and the telemetry attribute is set on every call.
    /// </summary>
    private string GetNotificationInstallationID()
    {
        var id = Preferences.Get(NotificationInstallationIdKey, null);
        if (id == null)
        {
            id = Guid.NewGuid().ToString();
            Preferences.Set(NotificationInstallationIdKey, id);
        }
        _telemetryService.SetAttribute(TelemetryInstallationIdAttributeName, id);
        return id;
    }
    
    /// <summary>
    /// Reads the path and connection string from configuration on each call; nothing is cached
    /// between hub operations.
    /// </summary>
    private NotificationHubClient InitializeNotificationHub()
    {
        var notificationHubPath = _configuration.GetAzureNotificationHubPath();
        return NotificationHubClient.CreateClientFromConnectionString(_configuration.GetAzureNotificationHubConnectionString(), notificationHubPath);
    }

    #region Private classes

    internal class PushNotificationConfigurationResponse
    {
        public IEnumerable<ResponseDto> PushNotificationConfiguration { get; set; } = default!;

        internal class ResponseDto
        {
            public required string Category { get; set; }
            public required string Path { get; set; }

            /// <summary>
            /// Maps the wire DTO to the app model, copying only Category and Path.
            /// </summary>
            public PushNotificationConfiguration ToPushNotificationConfiguration()
            {
                return new PushNotificationConfiguration
                {
                    Category = Category,
                    Path = Path
                };
            }
        }
    }

    #endregion
}
