/*
 * These tests check the app's helper rules directly: the URI comparison, the cookie helpers, theme
 * lookup, configuration getters and deep link mapping. Configuration is built in memory, so
 * neither the phone nor the portal is needed.
 */
using System.Net;
using CYVANO.JobApp.Native.Extensions;
using CYVANO.JobApp.Native.Models;
using CYVANO.JobApp.Native.Services;
using Microsoft.Extensions.Configuration;

namespace CYVANO.JobApp.Tests;

/// <summary>Rules the jobs rest on that need no phone.</summary>
public class RuleTests
{
    [Fact]
    public void AddressesCompareAsAbsoluteUrisIgnoringCaseAndTheRootSlash()
    {
        // Case and a trailing root slash do not matter, but a different path does. A relative
        // string is false even against itself, because only absolute URIs compare.
        Assert.True("http://localhost:5080".Compare("HTTP://LOCALHOST:5080/"));
        Assert.False("http://localhost:5080/signin".Compare("http://localhost:5080"));
        Assert.False("signin".Compare("signin"));
    }

    [Fact]
    public void SessionCookieHeaderJoinsTheMatchingSetCookieHeadersAndNeedsOne()
    {
        var response = new HttpResponseMessage();
        // Of three Set-Cookie headers, only the two whose names start with jobapp-web-auth are
        // joined, with a comma and their attributes kept. With no matching header, the helper
        // throws.
        response.Headers.Add("Set-Cookie", ["other=1; path=/", "jobapp-web-auth=a; path=/", "jobapp-web-auth.1=b"]);
        Assert.Equal("jobapp-web-auth=a; path=/,jobapp-web-auth.1=b", response.GetJobAppWebAuthCookie());

        Assert.Throws<InvalidOperationException>(() => new HttpResponseMessage().GetJobAppWebAuthCookie());

        var cookies = new CookieContainer();
        Assert.False(cookies.JobAppWebAuthCookieExists());
        // A chunked cookie named jobapp-web-auth.1 is enough to count as existing.
        cookies.Add(new Cookie("jobapp-web-auth.1", "b", "/", "localhost"));
        Assert.True(cookies.JobAppWebAuthCookieExists());
    }

    [Fact]
    public void OnlyTheExactThemeNamesSelectLightOrDark()
    {
        Assert.Same(Theme.Light, Theme.Get("Light"));
        Assert.Same(Theme.Dark, Theme.Get("Dark"));
        // The lookup is case-sensitive, so "dark" falls back to System, as null does.
        Assert.Same(Theme.System, Theme.Get("dark"));
        Assert.Same(Theme.System, Theme.Get(null));
    }

    [Fact]
    public void RequiredSettingsThrowOnlyWhenMissing()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["RootUrl"] = "",
            ["NewRelicMobileApplicationTokens:Android"] = "token"
        }).Build();

        // An empty value counts as present and is returned as it is. Only a missing key throws,
        // and the message names that key.
        Assert.Equal("", configuration.GetRootUrl());
        Assert.Equal("token", configuration.GetNewRelicAndroidApplicationToken());
        var missing = Assert.Throws<InvalidOperationException>(() => configuration.GetAzureNotificationHubPath());
        Assert.Contains("AzureNotificationHubPath", missing.Message);
    }

    [Fact]
    public void DeepLinksMapTheFirstPublicPathThatHoldsTheLinkSegment()
    {
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["Deeplinks:0:PublicPath"] = "/vacancies",
            ["Deeplinks:0:InternalPath"] = "/jobs",
            ["Deeplinks:1:PublicPath"] = "/my-schedule",
            ["Deeplinks:1:InternalPath"] = "/schedule"
        }).Build();
        var deeplinks = new DeeplinkService(configuration);

        // Lookups take the segment without its leading slash. A segment with no mapping gives
        // null.
        Assert.Equal("/schedule", deeplinks.GetInternalPath("my-schedule"));
        Assert.Equal("/jobs", deeplinks.GetInternalPath("vacancies"));
        Assert.Null(deeplinks.GetInternalPath("payslips"));
    }
}
