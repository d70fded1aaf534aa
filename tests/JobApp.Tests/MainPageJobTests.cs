/*
 * The constructor signs in, so every test starts on the main page. Assertions read text lines from
 * the phone's screen, such as "tabs: ", "list: " and "themes: ", where square brackets mark the
 * selected entry. Stored preferences and view models are read through Phone.Run so they are
 * accessed on the phone's UI thread. Evaluate returns JSON, so string results come back wrapped in
 * quotes.
 */
using CYVANO.JobApp.Native;
using CYVANO.JobApp.Native.Models;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Storage;

namespace CYVANO.JobApp.Tests;

/// <summary>Jobs 3 to 8, 14 and 15: the main page, its tab bar, menu and preferences.</summary>
public class MainPageJobTests : PhoneTest
{
    public MainPageJobTests() => SignIn();

    /// <summary>
    /// Single throws if the screen has no "tabs: " line or more than one, so each use also asserts
    /// that exactly one tab bar is shown.
    /// </summary>
    string Tabs => Screen.Split('\n').Single(line => line.StartsWith("tabs: "));

    [Fact]
    public void ATabNavigatesThePortalAndAChangedAddressMarksItsTab()
    {
        Phone.Tap("Jobs");
        Assert.Equal($"{RootUrl}/jobs", Address);
        Assert.Equal("tabs: Home | [Jobs] | Schedule | Payslips | Menu", Tabs);

        // In the portal page, singleSpaNavigate only calls history.pushState, so the address
        // changes without a page load and the Schedule tab is marked from that change alone.
        Evaluate("singleSpaNavigate('/schedule/week')");
        Assert.Equal("tabs: Home | Jobs | [Schedule] | Payslips | Menu", Tabs);
    }

    [Fact]
    public void TheMenuOpensFromTheTabBarAndARowNavigatesAndClosesIt()
    {
        Phone.Tap("Jobs");
        Phone.Tap("Menu");
        Assert.Contains("list: Jobs (pinned) | Schedule (pinned) | Payslips (pinned) | Messages | Profile", Screen);
        Assert.Equal("tabs: Home | Jobs | Schedule | Payslips | [Menu]", Tabs);

        // Tapping Menu while the menu is open closes it and moves the selection back to the tab
        // shown before it.
        Phone.Tap("Menu");
        Assert.Equal("tabs: Home | [Jobs] | Schedule | Payslips | Menu", Tabs);

        Phone.Tap("Menu");
        Phone.Tap("Profile");
        Assert.Equal($"{RootUrl}/profile", Address);
        Assert.DoesNotContain("list: ", Screen);
    }

    [Fact]
    public void AtMostThreeItemsArePinnedInTabOrderAndKeptAcrossStarts()
    {
        Phone.Tap("Menu");
        // Three items are already pinned, so pinning Messages changes nothing. The expected text
        // shows Messages with no marker, not even "(pinnable)".
        Phone.Pin("Messages");
        Assert.Contains("| Messages | Profile", Screen);

        // Unpinning Jobs leaves two pinned items, so every unpinned row becomes "(pinnable)"
        // again.
        Phone.Pin("Jobs");
        Assert.Contains("list: Jobs (pinnable) | Schedule (pinned) | Payslips (pinned) | Messages (pinnable) | Profile (pinnable)", Screen);
        Phone.Pin("Messages");
        // Messages is added after Payslips, in tab order. The preference keeps the same order as
        // paths joined by semicolons.
        Assert.Equal("tabs: Home | Schedule | Payslips | Messages | [Menu]", Tabs);
        Phone.Run(() =>
        {
            Assert.Equal("/schedule;/payslips;/messages", Preferences.Default.Get("PinnedItemsPreference", ""));
            var tabBar = Phone.MauiApp.Services.GetRequiredService<NavigationViewModel>().TabBarItems;
            // Each tab bar item's Index must equal its position in the list after the change.
            Assert.All(tabBar, item => Assert.Equal(tabBar.IndexOf(item), item.Index));
        });

        Phone.Restart();
        // After a restart the pinned tabs are read back from the preference, and Home is selected
        // again.
        Assert.Equal("tabs: [Home] | Schedule | Payslips | Messages | Menu", Tabs);
    }

    [Fact]
    public void TheChosenThemeIsStoredAndReachesTheAppAndThePortalPage()
    {
        Phone.Tap("Menu");
        Phone.Tap("Preferences");
        Assert.Contains("themes: [Light] | Dark | System", Screen);

        Phone.Tap("Dark");
        Assert.Contains("themes: Light | [Dark] | System", Screen);
        Assert.Equal("Dark", Phone.Run(() => Preferences.Default.Get("theme", "")));
        Assert.Equal(AppTheme.Dark, Phone.Run(() => Phone.App.UserAppTheme));

        // The back arrow image on the preferences page leads back to MainPage.
        Phone.Tap("arrow_left.png");
        Assert.Equal("MainPage", PageName);
        Phone.Tap("Menu");
        // The portal page reacts to the 'theme-changed' event by reading localStorage. The app
        // stores a portal theme name there, not the "Dark" kept in Preferences.
        Assert.Equal("\"rrc-theme-dark\"", Evaluate("localStorage.getItem('theme')"));

        Phone.Restart();
        Assert.Equal(AppTheme.Dark, Phone.Run(() => Phone.App.UserAppTheme));
    }

    [Fact]
    public void FaqOpensTheBrowser()
    {
        Phone.Tap("Menu");
        Phone.Tap("FAQ");

        Assert.Contains("browser opened https://help.jobapp.example/faq", Phone.Reports);
    }

    [Fact]
    public void FeedbackAsksThenComposesAMailWithTheDeviceOrSaysItCannot()
    {
        Phone.Tap("Menu");
        // The answer is set before the tap, for the question that the tap raises. With "no", no
        // mail is composed.
        Phone.Answer(false);
        Phone.Tap("Feedback");
        Assert.DoesNotContain(Phone.Reports, report => report.StartsWith("mail to"));

        Phone.Answer(true);
        Phone.Tap("Feedback");
        var mail = Assert.Single(Phone.Reports, report => report.StartsWith("mail to feedback@jobapp.example"));
        Assert.Contains("Operating system: Android-14", mail);
        Assert.Contains("Device model: Pixel 8", mail);
        Assert.Contains("App version: 1.0.0 1", mail);

        // With mail disabled, a "yes" answer ends in an alert instead of a mail.
        Phone.MailEnabled = false;
        Phone.Answer(true);
        Phone.Tap("Feedback");
        Assert.Contains("alert \"Feedback\": No email app could be opened on this device. [Close]", Phone.Reports);
    }

    [Fact]
    public void ThePageGetsThePositionOrTheError()
    {
        Phone.SetPosition(52.1, 5.25);
        Phone.Locate();
        // The portal page writes the position into document.title, which shows up quoted on the
        // screen.
        Assert.Contains("\"JobApp portal | position 52.1,5.25\"", Screen);

        Phone.DenyPosition();
        Phone.Locate();
        // The page maps error code 1 to PERMISSION_DENIED through its array of names.
        Assert.Contains("error PERMISSION_DENIED: The user has denied access to their location", Screen);
    }

    [Fact]
    public void BackClosesTheMenuThenGoesBackInThePortalThenLeaves()
    {
        Phone.Tap("Jobs");
        Phone.Tap("Menu");

        // The first Back only closes the menu and leaves the address alone. The second goes back
        // in the portal's history, and the third leaves the app.
        Phone.Back();
        Assert.DoesNotContain("list: ", Screen);
        Assert.Equal($"{RootUrl}/jobs", Address);

        Phone.Back();
        Assert.Equal(RootUrl, Address);

        Phone.Back();
        Assert.Contains("back: the app went to the background", Phone.Reports);
    }

    [Fact]
    public void EveryPageLoadGetsTheAppVersionFunction()
    {
        // Evaluated right after sign-in, this shows the function is present on the page that was
        // just loaded.
        Assert.Equal("\"1.0.0\"", Evaluate("getJobAppVersion()"));
    }
}
