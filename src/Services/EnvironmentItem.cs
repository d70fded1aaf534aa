/*
 * Holds one environment's settings: backend root URL, notification hub path and connection string,
 * and monitoring tokens for Android and iOS.
 */
namespace CYVANO.JobApp.Native.Services;

public record EnvironmentItem
{
    public string Name { get; set; }
    public string RootUrl { get; set; }
    public string AzureNotificationHubPath { get; set; }
    public string AzureNotificationHubConnectionString { get; set; }
    public string NewRelicAndroidApplicationToken { get; set; }
    public string NewRelicIOSApplicationToken { get; set; }
}
