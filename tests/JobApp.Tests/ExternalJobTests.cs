using System.Globalization;
using CYVANO.JobApp.Native;
using CYVANO.JobApp.Native.Models;
using Microsoft.Azure.NotificationHubs;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Tests;

/// <summary>Jobs 12, 13 and 16: links, push notifications and the refresh on resume.</summary>
public class ExternalJobTests : PhoneTest
{
    /// <summary>
    /// Assert.Single fails when no installation, or more than one, carries this phone's FCM token.
    /// The hub store is static and lasts for the whole process, so installations left by earlier
    /// tests are still there.
    /// </summary>
    Installation PhoneInstallation => Assert.Single(NotificationHubClient.GetInstallations("jobapp-hub"), i => i.PushChannel == Phone.FcmToken);

    [Fact]
    public void ALinkOpensItsMappedRouteOnceTheMainPageExists()
    {
        // This link arrives before sign-in, so the /schedule address checked after SignIn shows
        // that the link was held until the main page existed.
        Phone.Link("https://test.jobapp.example/app/my-schedule");
        SignIn();
        Assert.Equal($"{RootUrl}/schedule", Address);

        Phone.Link("https://test.jobapp.example/app/vacancies");
        Assert.Equal($"{RootUrl}/jobs", Address);

        // A link that maps to nothing leaves the address where the previous link put it.
        Phone.Link("https://test.jobapp.example/app/unknown");
        Assert.Equal($"{RootUrl}/jobs", Address);
    }

    [Fact]
    public void SignInInstallsThePhoneOnTheHubAndSignOutRemovesIt()
    {
        // The culture is set on the phone's UI thread before sign-in, so the installation made at
        // sign-in picks the Dutch message field checked below.
        Phone.Run(() => CultureInfo.CurrentCulture = new CultureInfo("nl-NL"));
        SignIn();

        var installation = PhoneInstallation;
        Assert.Equal(NotificationPlatform.FcmV1, installation.Platform);
        Assert.Equal(string.Format(PushNotificationConstants.UserIdTagTemplate, "3", 17), Assert.Single(installation.Tags));
        Assert.Contains("\"msg\":\"$(MessageDutch)\"", Assert.Single(installation.Templates).Value.Body);
        // The upper bound is computed after the install, so the range allows 0.1 day, about 2.4
        // hours, below 42 days.
        Assert.InRange(installation.ExpirationTime!.Value, DateTime.UtcNow.AddDays(41.9), DateTime.UtcNow.AddDays(42));

        Phone.Tap("Menu");
        Phone.Tap("Logout");
        Assert.DoesNotContain(NotificationHubClient.GetInstallations("jobapp-hub"), i => i.PushChannel == Phone.FcmToken);
    }

    [Fact]
    public void ANotificationOpensThePathOfItsCategory()
    {
        SignIn();

        // Neither an unknown category nor a null one moves the browser away from the root address.
        Phone.Notification("Unknown");
        Phone.Notification(null);
        Assert.Equal(RootUrl, Address);

        Phone.Notification("NewShift");
        Assert.Equal($"{RootUrl}/schedule", Address);
    }

    [Fact]
    public void ResumeReloadsTheMainPageAfterABackgroundUpdateUnlessItMustStay()
    {
        SignIn();
        bool Reloaded()
        {
            // EvaluateJavascript returns JSON, so the undefined type comes back as the quoted
            // string "\"undefined\"". Setting the marker afterwards arms the check for the next
            // reload.
            var reloaded = Evaluate("typeof marker") == "\"undefined\"";
            Evaluate("var marker = 1");
            return reloaded;
        }
        void SleepAndResume()
        {
            Phone.Sleep();
            Phone.Resume();
        }
        // The first call only sets the marker on the freshly loaded page, so its result is
        // ignored.
        Reloaded();

        SleepAndResume();
        Assert.False(Reloaded());

        Phone.BackgroundUpdate();
        SleepAndResume();
        Assert.True(Reloaded());
        Assert.True(Phone.Run(() => Preferences.Default.ContainsKey(Constants.LastWebViewForceRefreshDate)));

        // The stayonpage=true query is what keeps the page from reloading after the next
        // background update.
        Phone.Open($"{RootUrl}/jobs?stayonpage=true");
        Reloaded();
        Phone.BackgroundUpdate();
        SleepAndResume();
        Assert.False(Reloaded());
    }
}
