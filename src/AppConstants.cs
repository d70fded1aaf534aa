namespace CYVANO.JobApp.Native;

/// <summary>
/// Compile-time values, so they can be used in the Android activity attributes.
/// </summary>
public static class AppConstants
{
    public const int GetCurrentPositionTimeoutInSeconds = 10;
    /// <summary>
    /// The name pages call the geolocation bridge by, as in "rr_geolocation.getCurrentPosition()".
    /// </summary>
    public const string CustomGeolocationScriptMessageHandlerName = "rr_geolocation";
    public const string CustomAppDomainScheme = "jobapp";
    public const string TestWebViewLocation = "test.jobapp.example";
    public const string AthenaWebViewLocation = "athena.jobapp.example";
    public const string ArtemisWebViewLocation = "artemis.jobapp.example";
    public const string ApolloWebViewLocation = "apollo.jobapp.example";
    public const string PerseusWebViewLocation = "perseus.jobapp.example";
    public const string GaiaWebViewLocation = "gaia.jobapp.example";
}
