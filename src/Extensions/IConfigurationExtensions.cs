/*
 * Typed readers for required configuration settings. Each throws InvalidOperationException naming
 * the key when the value is absent.
 */
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Native.Extensions
{
    public static class IConfigurationExtensions
    {
        /// <summary>
        /// Only null throws; an empty string is returned as is.
        /// </summary>
        public static string GetRootUrl(this IConfiguration configuration) =>
            configuration.GetValue<string>("RootUrl") 
                ?? throw new InvalidOperationException("Required setting 'RootUrl' is not configured.");

        /// <summary>
        /// The store URL settings are read the same way and are needed only when their getter is
        /// called.
        /// </summary>
        public static string GetPlayStoreUrl(this IConfiguration configuration) =>
            configuration.GetValue<string>("PlayStoreUrl") 
                ?? throw new InvalidOperationException("Required setting 'PlayStoreUrl' is not configured.");

        public static string GetAppStoreUrl(this IConfiguration configuration) =>
            configuration.GetValue<string>("AppStoreUrl") 
                ?? throw new InvalidOperationException("Required setting 'AppStoreUrl' is not configured.");

        /// <summary>
        /// The notification hub path and connection string are separate keys, and each must be
        /// present on its own.
        /// </summary>
        public static string GetAzureNotificationHubPath(this IConfiguration configuration) =>
            configuration.GetValue<string>("AzureNotificationHubPath")
                ?? throw new InvalidOperationException("Required setting 'AzureNotificationHubPath' is not configured.");
        
        public static string GetAzureNotificationHubConnectionString(this IConfiguration configuration) =>
            configuration.GetValue<string>("AzureNotificationHubConnectionString")
                ?? throw new InvalidOperationException("Required setting 'AzureNotificationHubConnectionString' is not configured.");
        
        /// <summary>
        /// The colon is the configuration section separator, so this reads the Android key inside
        /// the NewRelicMobileApplicationTokens section.
        /// </summary>
        public static string GetNewRelicAndroidApplicationToken(this IConfiguration configuration) =>
            configuration.GetValue<string>("NewRelicMobileApplicationTokens:Android")
                ?? throw new InvalidOperationException("Required setting 'NewRelicMobileApplicationTokens:Android' is not configured.");

        /// <summary>
        /// The same section supplies the iOS token under its IOS key.
        /// </summary>
        public static string GetNewRelicIOSApplicationToken(this IConfiguration configuration) =>
            configuration.GetValue<string>("NewRelicMobileApplicationTokens:IOS")
                ?? throw new InvalidOperationException("Required setting 'NewRelicMobileApplicationTokens:IOS' is not configured.");
    }
}
