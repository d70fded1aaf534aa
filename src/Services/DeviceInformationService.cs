using System.Text.Json;

namespace CYVANO.JobApp.Native.Services;

/// <summary>
/// Reads the device and app details that are sent in the x-DeviceInformation header and in
/// feedback mails.
/// </summary>
public class DeviceInformationService
{
    public record DeviceInformation(
        string OperatingSystemName,
        string OperatingSystemVersion,
        string DeviceModel,
        string AppFunctionalVersion,
        string AppTechnicalVersion);

    public static DeviceInformation GetDeviceInformation() => new(
        DeviceInfo.Current.Platform.ToString(),
        DeviceInfo.Current.VersionString,
        DeviceInfo.Current.Model,
        AppInfo.Current.VersionString,
        AppInfo.Current.BuildString);

    public static string GetDeviceInformationAsJson() => JsonSerializer.Serialize(GetDeviceInformation());
}
