// Stand-in for NewRelic.MAUI.Plugin (not served here): there is no telemetry collector to reach, so
// each recorded item is written as one line to standard error.
using System.Text.Json;

namespace NewRelic.MAUI.Plugin;

public static class CrossNewRelic
{
    public static NewRelicAgent Current { get; } = new();
}

public class NewRelicAgent
{
    public bool IsStarted { get; private set; }

    public void Start(string applicationToken)
    {
        IsStarted = true;
        Write("start", new() { { "token", applicationToken } });
    }

    public void SetUserId(string? userId) => Write("user", new() { { "id", userId ?? "" } });

    public void SetAttribute(string name, string value) => Write("attribute", new() { { name, value } });

    public void RemoveAttribute(string name) => Write("attribute removed", new() { { "name", name } });

    public void RecordCustomEvent(string eventType, string eventName, Dictionary<string, object>? attributes = null) =>
        Write($"{eventType} {eventName}", attributes);

    public void RecordBreadcrumb(string name, Dictionary<string, object>? attributes = null) => Write($"breadcrumb {name}", attributes);

    public void RecordException(Exception exception) => Write("exception", new() { { exception.GetType().Name, exception.Message } });

    /// <summary>A plain handler: there are no requests to trace without the agent.</summary>
    public HttpClientHandler GetHttpMessageHandler() => new();

    static void Write(string item, Dictionary<string, object>? attributes) =>
        Console.Error.WriteLine($"[telemetry] {item}{(attributes is { Count: > 0 } ? " " + JsonSerializer.Serialize(attributes) : "")}");
}
