using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui.Authentication;

namespace CYVANO.JobApp.Native.Platforms.Android;

/// <summary>
/// NoHistory together with Finish keeps this activity out of the back stack, so Back never returns
/// to a blank callback screen.
/// </summary>
[Activity(NoHistory = true, LaunchMode = LaunchMode.SingleTop, Exported = true, Theme = "@style/Maui.SplashTheme")]
[IntentFilter(
    new[] { Intent.ActionSend, Intent.ActionView },
    Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
    DataSchemes = new[] { "https", AppConstants.CustomAppDomainScheme },
    DataHosts = new[] {
        AppConstants.TestWebViewLocation,
        AppConstants.AthenaWebViewLocation,
        AppConstants.ArtemisWebViewLocation,
        AppConstants.ApolloWebViewLocation,
        AppConstants.PerseusWebViewLocation,
        AppConstants.GaiaWebViewLocation
    },
    DataPathPrefix = "/",
    AutoVerify = true
)]

public class WebAuthenticationCallbackActivity : WebAuthenticatorCallbackActivity
{
    #region Lifecycle Methods

    protected override void OnCreate(Bundle? savedInstanceState)
    {
        base.OnCreate(savedInstanceState);

        // This activity will get called on sign in and sign out complete because the redirect URI is the same for both operations.
        // The following is a workaround to avoid getting prompted by a URI to open our app when this activity is launched
        //  A. Calls to this activity that are NOT for signing out pass the data from the Intent to a new activity.
        //  B. Calls to this activity intended for signing out use a new Intent with no data because we don't need it.
        // This allows us to prevent our app from asking the operating system what app should be used to open an oauth2logout deeplink URI.

        if (Intent?.Data is not null)
        {
            // SingleTop on MainActivity makes an existing instance receive this intent in
            // OnNewIntent instead of a second copy being created.
            using var intent = new Intent(this, typeof(MainActivity));
            intent.SetFlags(ActivityFlags.SingleTop);
            
            // We should only be sending data back to MainActivity when signing in and not signing out
            var intentUri = new Uri(Intent.Data.ToString());
            // Logout redirects reopen MainActivity without data, so its deep link handling never
            // sees them.
            if (!intentUri.PathAndQuery.StartsWith("/oauth2logout"))
                intent.SetData(Intent.Data);

            StartActivity(intent);
        }

        // Finish runs even when the intent has no data, so this activity never stays open.
        Finish();
    }

    #endregion
}
