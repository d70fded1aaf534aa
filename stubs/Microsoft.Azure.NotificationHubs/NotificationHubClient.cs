// Stand-in for Microsoft.Azure.NotificationHubs (not served here): no hub can be reached, so each
// hub path is an in-memory store of installations and registrations, kept for the process.
using System.Collections.Concurrent;
using Microsoft.Azure.NotificationHubs.Messaging;

namespace Microsoft.Azure.NotificationHubs
{
    /// <summary>
    /// The library's NotificationPlatform enum also lists other platforms, such as Wns and Fcm, but
    /// this stub has only these two.
    /// </summary>
    public enum NotificationPlatform
    {
        Apns,
        FcmV1
    }

    public class InstallationTemplate
    {
        public string Body { get; set; } = "";
    }

    public class Installation
    {
        public string InstallationId { get; set; } = "";
        public string? UserId { get; set; }
        public string? PushChannel { get; set; }
        public NotificationPlatform Platform { get; set; }
        public DateTime? ExpirationTime { get; set; }
        public IList<string> Tags { get; set; } = new List<string>();
        public IDictionary<string, InstallationTemplate> Templates { get; set; } = new Dictionary<string, InstallationTemplate>();
    }

    public class NotificationHubClient
    {
        static readonly ConcurrentDictionary<string, Hub> s_hubs = new();
        readonly Hub _hub;

        NotificationHubClient(Hub hub) => _hub = hub;

        public static NotificationHubClient CreateClientFromConnectionString(string connectionString, string notificationHubPath)
        {
            // The stub only checks that the text holds "Endpoint=" and ignores everything else in
            // the string. The library parses the whole connection string, including its shared
            // access key, and uses it to sign its calls to the hub.
            if (!connectionString.Contains("Endpoint=", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("The connection string has no Endpoint.", nameof(connectionString));
            return new NotificationHubClient(s_hubs.GetOrAdd(notificationHubPath, _ => new Hub()));
        }

        /// <summary>What the hub behind a path holds now, for whoever watches the hub.</summary>
        public static IReadOnlyCollection<Installation> GetInstallations(string notificationHubPath) =>
            s_hubs.TryGetValue(notificationHubPath, out var hub) ? hub.Installations.Values.ToList() : [];

        public Task CreateOrUpdateInstallationAsync(Installation installation)
        {
            if (string.IsNullOrEmpty(installation.PushChannel))
                throw new ArgumentException("An installation needs a push channel.", nameof(installation));
            _hub.Installations[installation.InstallationId] = installation;
            return Task.CompletedTask;
        }

        public Task DeleteInstallationAsync(string installationId)
        {
            _hub.Installations.TryRemove(installationId, out _);
            return Task.CompletedTask;
        }

        public Task DeleteRegistrationAsync(string registrationId)
        {
            if (!_hub.Registrations.TryRemove(registrationId, out _))
                throw new MessagingException($"Registration {registrationId} not found.", new MessagingExceptionDetail(40400));
            return Task.CompletedTask;
        }

        class Hub
        {
            public ConcurrentDictionary<string, Installation> Installations { get; } = new();
            public ConcurrentDictionary<string, string> Registrations { get; } = new();
        }
    }
}

namespace Microsoft.Azure.NotificationHubs.Messaging
{
    public class MessagingExceptionDetail(int errorCode)
    {
        public int ErrorCode { get; } = errorCode;
    }

    public class MessagingException(string message, MessagingExceptionDetail detail) : Exception(message)
    {
        public MessagingExceptionDetail Detail { get; } = detail;
    }
}
