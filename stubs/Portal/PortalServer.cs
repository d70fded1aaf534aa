// Stand-in for the job portal server at the app's RootUrl: its sign-in pages, the session cookie,
// the user, the menu, the push configuration and the portal web app page. Users, menu and push
// configuration come from one JSON file; tokens are made at sign-in and forgotten at sign-out.
using System.Collections.Concurrent;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace CYVANO.JobApp.Portal;

public static class PortalServer
{
    public const string IdentityCookie = "jobapp-identity";
    public const string SessionCookie = "jobapp-web-auth";

    const string PortalPage = """
        <html><head><title>JobApp portal</title></head><body>
        <script>
        function singleSpaNavigate(route) { history.pushState(null, '', route); }
        var shown = { theme: localStorage.getItem('theme') || '', geolocation: '' };
        function show() {
            document.title = 'JobApp portal' + (shown.theme ? ' | theme ' + shown.theme : '') + (shown.geolocation ? ' | ' + shown.geolocation : '');
        }
        window.addEventListener('theme-changed', function () { shown.theme = localStorage.getItem('theme'); show(); });
        document.addEventListener('onGeolocationResult', function (e) {
            var d = e.detail;
            shown.geolocation = d.Coords
                ? 'position ' + d.Coords.Latitude + ',' + d.Coords.Longitude
                : 'error ' + ['', 'PERMISSION_DENIED', 'POSITION_UNAVAILABLE', 'TIMEOUT'][d.Code] + ': ' + d.Message;
            show();
        });
        show();
        </script>
        </body></html>
        """;

    /// <summary>Starts the portal on the address (e.g. http://localhost:5080) with the data of the file.</summary>
    public static async Task<WebApplication> StartAsync(string url, string dataFile)
    {
        var data = JsonNode.Parse(await File.ReadAllTextAsync(dataFile))!;
        var identities = new ConcurrentDictionary<string, JsonNode>();
        var sessions = new ConcurrentDictionary<string, (JsonNode User, DateTime ExpiresAt)>();
        var sessionLength = TimeSpan.FromMinutes((double)data["sessionMinutes"]!);

        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        var app = builder.Build();

        JsonNode? SignedIn(HttpContext context) =>
            context.Request.Cookies[IdentityCookie] is { } token && identities.TryGetValue(token, out var user) ? user : null;

        JsonNode? Session(HttpContext context) =>
            context.Request.Cookies[SessionCookie] is { } token && sessions.TryGetValue(token, out var session) && session.ExpiresAt > DateTime.UtcNow
                ? session.User : null;

        IResult WithSession(HttpContext context, Func<JsonNode, object> answer) =>
            Session(context) is { } user ? Results.Json(answer(user)) : Results.Unauthorized();

        app.MapGet("/signin", (HttpContext context) => SignedIn(context) is null
            ? Results.Redirect("/identity/login?returnUrl=/signin")
            : Page("Signed in", "<p>You are signed in.</p>"));

        app.MapGet("/identity/login", (HttpContext context, string? user, string? password, string? returnUrl) =>
        {
            if (user is null)
                return LoginForm(returnUrl, null);
            var account = data["users"]!.AsArray().FirstOrDefault(u => (string?)u!["user"] == user && (string?)u!["password"] == password);
            if (account is null)
                return LoginForm(returnUrl, "The user name or password is wrong");
            var token = Guid.NewGuid().ToString("N");
            identities[token] = account;
            context.Response.Cookies.Append(IdentityCookie, token, new CookieOptions { Path = "/", HttpOnly = true });
            return Results.Redirect(string.IsNullOrEmpty(returnUrl) ? "/" : returnUrl);
        });

        app.MapPost("/jobapp-identity/publication-cookie", (HttpContext context) =>
        {
            if (SignedIn(context) is not { } user)
                return Results.Unauthorized();
            // A user without app access is refused and signed out of the identity pages.
            if ((bool?)user["appAccess"] == false)
            {
                identities.TryRemove(context.Request.Cookies[IdentityCookie]!, out _);
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            var token = Guid.NewGuid().ToString("N");
            var expiresAt = DateTime.UtcNow.Add(sessionLength);
            sessions[token] = (user, expiresAt);
            context.Response.Cookies.Append(SessionCookie, token, new CookieOptions { Path = "/", Expires = expiresAt });
            return Results.Ok();
        });

        app.MapGet("/user-info", (HttpContext context) =>
            WithSession(context, user => new { tenantId = (string?)user["tenantId"], employeeId = (long)user["employeeId"]! }));
        app.MapGet("/navigation", (HttpContext context) => WithSession(context, _ => new { menuItems = data["menuItems"] }));
        app.MapGet("/push-notifications/configuration", (HttpContext context) =>
            WithSession(context, _ => new { pushNotificationConfiguration = data["pushNotificationConfiguration"] }));

        app.MapGet("/signout", (HttpContext context) =>
        {
            if (context.Request.Cookies[IdentityCookie] is { } identity)
                identities.TryRemove(identity, out _);
            if (context.Request.Cookies[SessionCookie] is { } session)
                sessions.TryRemove(session, out _);
            context.Response.Cookies.Delete(IdentityCookie, new CookieOptions { Path = "/" });
            context.Response.Cookies.Delete(SessionCookie, new CookieOptions { Path = "/" });
            return Results.Redirect("/");
        });

        app.MapFallback(() => Results.Content(PortalPage, "text/html"));

        await app.StartAsync();
        return app;
    }

    static IResult LoginForm(string? returnUrl, string? error) => Page(
        error is null ? "Sign in" : $"Sign in - {error}",
        $"""
        <form action="/identity/login" method="get">
        <input name="user"><input name="password" type="password">
        <input type="hidden" name="returnUrl" value="{WebUtility.HtmlEncode(returnUrl)}">
        <button>Sign in</button></form>
        """);

    static IResult Page(string title, string body) =>
        Results.Content($"<html><head><title>{WebUtility.HtmlEncode(title)}</title></head><body>{body}</body></html>", "text/html");
}
