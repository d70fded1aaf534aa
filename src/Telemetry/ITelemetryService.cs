namespace CYVANO.JobApp.Native.Telemetry;

/// <summary>
/// The attribute, event and breadcrumb members forward to New Relic; SetUserContext takes a tenant
/// and employee pair.
/// </summary>
public interface ITelemetryService
{
    public void Configure();
    /// <summary>
    /// Call ClearUserContext on logout so later events are not tagged with the previous user.
    /// </summary>
    public void SetUserContext(string tenantId, long employeeId);
    public void ClearUserContext();

    /// <summary>
    /// Sets an attribute that will be linked or associated to all the events
    /// that the SDK sends to New Relic. An attempt to set an attribute with the same
    /// name as an existing attribute will be over-written.
    /// </summary>
    /// <param name="name">Attribute name.</param>
    /// <param name="value">Attribute value.</param>
    public void SetAttribute(string name, string value);

    /// <summary>
    /// Removes a session attribute that was previously set, this API removes only
    /// the specific attribute from any future events. It does not remove any
    /// attributes that were previously attached to events that were already sent to New Relic.
    /// </summary>
    /// <param name="name">Attribute name.</param>
    public void RemoveAttribute(string name);
    public void RecordEvent(string eventName);
    public void RecordEvent(string eventName, Dictionary<string, object> attributes);

    /// <summary>
    /// Records the handled exception.
    /// </summary>
    /// <param name="exception">Exception.</param>
    public void RecordException(Exception exception);

    /// <summary>
    /// Adds a breadcrumb, which represents a single event that occurred in your app.
    /// </summary>
    /// <param name="breadcrumbName">
    /// The name of the edge, this can be any name you want to attribute to a breadcrumb.
    /// </param>
    /// <param name="attributes">attributes is an optional Dictionary of key:value pairs
    /// that can be attached to the breadcrumb. The maximum number of attributes is 64
    /// per breadcrumb. The values of each attribute can only be string, number or boolean type.
    /// </param>
    public void RecordBreadcrumb(string breadcrumbName, Dictionary<string, object> attributes = null);
}
