/*
 * Sends the app's telemetry to New Relic through the CrossNewRelic plugin. Configure starts the
 * agent with the Android application token from configuration, and every other method forwards to
 * the plugin's current instance. The user context is a user id of tenant and employee joined by an
 * underscore, plus one attribute for each part; for example, tenant "t1" and employee 42 give
 * "t1_42". Clearing the context removes all three. Custom events all share one event type and
 * carry the given name.
 */
using CYVANO.JobApp.Native.Extensions;
using Microsoft.Extensions.Configuration;
using NewRelic.MAUI.Plugin;

namespace CYVANO.JobApp.Native.Telemetry;

public class NewRelicTelemetryService : ITelemetryService
{
    private const string EventType = "JobAppEvent";
    private const string TenantIdAttributeName = "tenantId";
    private const string EmployeeIdAttributeName = "employeeId";

    private readonly IConfiguration _configuration;

    public NewRelicTelemetryService(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    public void Configure()
    {
        CrossNewRelic.Current.Start(_configuration.GetNewRelicAndroidApplicationToken());
    }

    public void SetUserContext(string tenantId, long employeeId)
    {
        CrossNewRelic.Current.SetUserId($"{tenantId}_{employeeId}");
        CrossNewRelic.Current.SetAttribute(TenantIdAttributeName, tenantId);
        CrossNewRelic.Current.SetAttribute(EmployeeIdAttributeName, employeeId.ToString());
    }

    public void ClearUserContext()
    {
        CrossNewRelic.Current.SetUserId(null);
        CrossNewRelic.Current.RemoveAttribute(TenantIdAttributeName);
        CrossNewRelic.Current.RemoveAttribute(EmployeeIdAttributeName);
    }

    public void SetAttribute(string name, string value) => CrossNewRelic.Current.SetAttribute(name, value);

    public void RemoveAttribute(string name) => CrossNewRelic.Current.RemoveAttribute(name);

    public void RecordEvent(string eventName) => CrossNewRelic.Current.RecordCustomEvent(EventType, eventName);

    public void RecordEvent(string eventName, Dictionary<string, object> attributes) =>
        CrossNewRelic.Current.RecordCustomEvent(EventType, eventName, attributes);

    public void RecordException(Exception exception) => CrossNewRelic.Current.RecordException(exception);

    /// <summary>
    /// Attributes are optional and passed on unchanged, null when omitted.
    /// </summary>
    public void RecordBreadcrumb(string breadcrumbName, Dictionary<string, object> attributes = null) =>
        CrossNewRelic.Current.RecordBreadcrumb(breadcrumbName, attributes);
}
