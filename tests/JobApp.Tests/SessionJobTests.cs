/*
 * Drives the app through the phone harness across a session's whole life: a first start, signing
 * in, a wrong password, a refused session, signing out, going offline, and identity addresses
 * opened inside the main page. Each test acts through Phone and then checks the page name, the
 * address, the screen text or the stored session state. All reads of app state go through
 * Phone.Run.
 */
using System.Net;
using CYVANO.JobApp.Native;
using Microsoft.Azure.NotificationHubs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Tests;

/// <summary>Jobs 1, 2, 9, 10 and 11: a session through its whole life.</summary>
public class SessionJobTests : PhoneTest
{
    /// <summary>
    /// A session counts as stored when the preference key exists, whatever its value.
    /// </summary>
    bool StoredSession => Phone.Run(() => Preferences.Default.ContainsKey(Constants.CookieKey));

    /// <summary>
    /// Reads the app's own CookieContainer from its service provider, limited to cookies that apply
    /// to RootUrl.
    /// </summary>
    CookieCollection AppCookies => Phone.Run(() => Phone.MauiApp.Services.GetRequiredService<CookieContainer>().GetCookies(new Uri(RootUrl)));

    /// <summary>
    /// Indexing a CookieCollection by name yields null when no cookie has that name.
    /// </summary>
    bool ContainerSession => AppCookies[Constants.CookieKey] is not null;

    /// <summary>The app's session expires, and so does the portal's sign-in (a cookie without expiry).</summary>
    void ExpireSessions() => Phone.Run(() =>
    {
        // Setting the expiry one minute in the past makes the next restart treat the stored
        // session as expired.
        Preferences.Default.Set(Constants.CookieExpiresAtKey, DateTime.UtcNow.AddMinutes(-1));
        Android.Webkit.CookieManager.Instance.RemoveSessionCookies();
        // Cookies whose Expires is DateTime.MinValue carry no expiry, so they are the portal's
        // session cookies. Marking them expired stands in for the portal sign-in ending.
        foreach (Cookie cookie in AppCookies.Where(cookie => cookie.Expires == DateTime.MinValue))
            cookie.Expired = true;
    });

    [Fact]
    public void AStartWithoutASessionShowsTheSignInPage()
    {
        Assert.Equal("LoginPage", PageName);
        Assert.Equal($"{RootUrl}/identity/login?returnUrl=/signin", Address);
    }

    [Fact]
    public void AStoredSessionOpensTheMainPageUntilItExpires()
    {
        SignIn();
        Phone.Restart();
        Assert.Equal("MainPage", PageName);

        ExpireSessions();
        Phone.Restart();
        Assert.Equal("LoginPage", PageName);
    }

    [Fact]
    public void SigningInEndsOnTheMainPageWithThePortalsTabBar()
    {
        SignIn();

        Assert.Equal("MainPage", PageName);
        Assert.Contains("tabs: [Home] | Jobs | Schedule | Payslips | Menu", Screen);
        Assert.Equal(RootUrl, Address);
        Assert.True(StoredSession);
    }

    [Fact]
    public void AWrongPasswordKeepsThePortalsFormAndTheSignInPage()
    {
        SignIn(password: "wrong");

        Assert.Equal("LoginPage", PageName);
        Assert.Contains("\"Sign in - The user name or password is wrong\"", Screen);
        Assert.False(StoredSession);
    }

    [Fact]
    public void ARefusedSessionShowsTheErrorClearsTheSessionAndSignsInAgain()
    {
        // Signing in as carl brings up the error alert. Answering it with true taps Close, which
        // the report checks.
        SignIn("carl");
        Assert.Contains("alert: Error: Something went wrong. Please try again.", Screen);

        Phone.Answer(true);

        Assert.Equal("LoginPage", PageName);
        Assert.False(StoredSession);
        Assert.Contains("answered Close", Phone.Reports);

        SignIn("ben");
        Assert.Equal("MainPage", PageName);
        Assert.Contains("tabs: [Home] | Jobs | Schedule | Payslips | Menu", Screen);
    }

    [Fact]
    public void SigningOutUnregistersClearsTheSessionAndRestartsOnceForTheNextUser()
    {
        SignIn();
        // Checking that this phone's FCM token is registered first lets the later DoesNotContain
        // prove that signing out unregistered it.
        Assert.Single(NotificationHubClient.GetInstallations("jobapp-hub"), i => i.PushChannel == Phone.FcmToken);
        var signInPagesShown = 0;
        // Counts only the changes of Window.Page to a LoginPage, so a count of 1 shows exactly one
        // restart.
        Phone.Run(() => Phone.Window.PropertyChanged += (_, e) => signInPagesShown += e.PropertyName == nameof(Window.Page) && Phone.Window.Page is LoginPage ? 1 : 0);

        Phone.Tap("Menu");
        Phone.Tap("Logout");

        Assert.Equal("LoginPage", PageName);
        Assert.Equal(1, signInPagesShown);
        Assert.DoesNotContain(NotificationHubClient.GetInstallations("jobapp-hub"), i => i.PushChannel == Phone.FcmToken);
        Assert.False(StoredSession);
        Assert.False(ContainerSession);
        // No cookie containing "jobapp-" may remain in the WebView's cookie store for the portal.
        Assert.DoesNotContain("jobapp-", Phone.Run(() => Android.Webkit.CookieManager.Instance.GetCookie(RootUrl)));

        SignIn("ben");
        Assert.Equal("MainPage", PageName);
        Assert.Contains("tabs: [Home] | Jobs | Schedule | Payslips | Menu", Screen);
    }

    [Fact]
    public void WithoutNetworkTheNoNetworkPageShowsUntilRefreshFindsItBack()
    {
        Phone.Offline();
        Phone.Restart();
        Assert.Equal("NoNetworkPage", PageName);

        // A refresh while still offline must leave the no-network page in place.
        Phone.Tap("Refresh");
        Assert.Equal("NoNetworkPage", PageName);

        Phone.Online();
        Phone.Tap("Refresh");
        Assert.Equal("LoginPage", PageName);
    }

    [Fact]
    public void AMainPageLoadThatFailsOfflineShowsTheNoNetworkPage()
    {
        SignIn();
        Phone.Offline();

        Phone.Open($"{RootUrl}/jobs");

        Assert.Equal("NoNetworkPage", PageName);
    }

    [Fact]
    public void AnIdentityAddressInTheMainPageChecksTheSessionAgain()
    {
        SignIn();
        // While the session is valid, an identity address leads back to RootUrl on the main page.
        Phone.Open($"{RootUrl}/identity/login");
        Assert.Equal("MainPage", PageName);
        Assert.Equal(RootUrl, Address);

        ExpireSessions();
        // Once both sessions have expired, the same kind of address shows the sign-in page
        // instead.
        Phone.Open($"{RootUrl}/jobapp-identity/profile");
        Assert.Equal("LoginPage", PageName);
    }
}
