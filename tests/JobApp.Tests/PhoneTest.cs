using CYVANO.JobApp.Device;
using CYVANO.JobApp.Portal;
using Microsoft.AspNetCore.Builder;

// MAUI keeps static state (the current application, the dispatcher, Essentials), so one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CYVANO.JobApp.Tests;

/// <summary>The portal stand-in, started once for all tests at the app's RootUrl.</summary>
public sealed class PortalFixture : IDisposable
{
    public const string RootUrl = "http://localhost:5080";

    readonly WebApplication _portal = PortalServer.StartAsync(RootUrl, Path.Combine(AppContext.BaseDirectory, "portal.json")).GetAwaiter().GetResult();

    public void Dispose() => _portal.StopAsync().GetAwaiter().GetResult();
}

[CollectionDefinition(nameof(PortalFixture))]
public class PortalCollection : ICollectionFixture<PortalFixture>;

/// <summary>A new phone for each test, with the app started on it.</summary>
[Collection(nameof(PortalFixture))]
public abstract class PhoneTest : IDisposable
{
    protected const string RootUrl = PortalFixture.RootUrl;
    protected readonly Phone Phone = new();

    protected PhoneTest(bool start = true)
    {
        Android.Animation.ValueAnimator.AnimatorsEnabled = false;
        if (start)
            Phone.Start();
    }

    protected void SignIn(string user = "anna", string? password = null) =>
        Phone.Open($"{RootUrl}/identity/login?user={user}&password={password ?? user + "-pass"}&returnUrl=/signin");

    protected string Screen => Phone.Screen();

    protected string PageName => Phone.Page.GetType().Name;

    protected string? Address => Phone.Run(() => Phone.Browser?.Url);

    protected string? Evaluate(string script)
    {
        string? result = null;
        Phone.Run(() => Phone.Browser!.EvaluateJavascript(script, json => result = json));
        return result;
    }

    public void Dispose() => Phone.Dispose();
}
