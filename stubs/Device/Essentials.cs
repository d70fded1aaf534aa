// Stand-in for the phone's services behind MAUI Essentials: storage, network, app and device
// details, browser, launcher, mail and GPS. The browser, launcher and mail print what they open or
// compose; the phone's host switches the network, mail and GPS.
using System.Collections.Concurrent;
using System.Globalization;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Device;

/// <summary>
/// Keeps values in memory for this object's lifetime and accepts any type, unlike MAUI's
/// Preferences, which persists them on the device and throws NotSupportedException for types
/// outside its supported set.
/// </summary>
sealed class PhonePreferences : IPreferences
{
    readonly ConcurrentDictionary<string, object?> _values = new();

    static string Key(string key, string? sharedName) => $"{sharedName}/{key}";

    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null) => _values.TryRemove(Key(key, sharedName), out _);

    public void Clear(string? sharedName = null)
    {
        foreach (var key in _values.Keys.Where(k => k.StartsWith($"{sharedName}/")))
            _values.TryRemove(key, out _);
    }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        if (value is null)
            Remove(key, sharedName);
        else
            _values[Key(key, sharedName)] = value;
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue(Key(key, sharedName), out var value) && value is not null
            ? value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T), CultureInfo.InvariantCulture)
            : defaultValue;
}

sealed class PhoneConnectivity : IConnectivity
{
    NetworkAccess _access = NetworkAccess.Internet;

    public NetworkAccess NetworkAccess
    {
        get => _access;
        set
        {
            _access = value;
            ConnectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(value, ConnectionProfiles));
        }
    }

    /// <summary>
    /// Reports only WiFi, and only while access is Internet, instead of the device's actual
    /// connection profiles.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles =>
        _access == NetworkAccess.Internet ? [ConnectionProfile.WiFi] : [];

    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;
}

sealed class PhoneAppInfo : IAppInfo
{
    public string PackageName => "com.cyvano.jobapp";
    public string Name => "JobApp";
    public string VersionString => "1.0.0";
    public Version Version => new(1, 0, 0);
    public string BuildString => "1";
    /// <summary>
    /// Only prints a line; no settings screen opens.
    /// </summary>
    public void ShowSettingsUI() => Console.WriteLine("[phone] app settings opened");
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

sealed class PhoneDeviceInfo : IDeviceInfo
{
    public string Model => "Pixel 8";
    public string Manufacturer => "Google";
    public string Name => "Pixel 8";
    public string VersionString => "14";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

/// <summary>The browser, launcher and mail apps of the phone: each prints what it is asked to show.</summary>
sealed class PhoneApps(Action<string> report) : IBrowser, ILauncher, IEmail
{
    public bool MailEnabled { get; set; } = true;

    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        report($"browser opened {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        report($"launcher opened {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request)
    {
        report($"launcher opened file {request.File?.FullPath}");
        return Task.FromResult(true);
    }

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);

    public bool IsComposeSupported => MailEnabled;

    public Task ComposeAsync(EmailMessage? message)
    {
        if (!MailEnabled)
            throw new FeatureNotSupportedException("No mail app on this phone.");
        report($"mail to {string.Join(", ", message?.To ?? [])}: {message?.Subject}\n{message?.Body}");
        return Task.CompletedTask;
    }
}

sealed class PhoneGeolocation : IGeolocation
{
    /// <summary>Where the phone is; null when it cannot tell.</summary>
    public Location? Position { get; set; }

    public bool PermissionDenied { get; set; }

    public Task<Location?> GetLastKnownLocationAsync() => GetLocationAsync(new GeolocationRequest(), default);

    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken)
    {
        if (PermissionDenied)
            throw new PermissionException("Location permission was denied.");
        return Task.FromResult(Position is null ? null : new Location(Position) { Timestamp = DateTimeOffset.UtcNow });
    }

    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged;
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed;
    /// <summary>
    /// Foreground listening never starts in this stub: the request returns false and
    /// LocationChanged is never raised.
    /// </summary>
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
}
