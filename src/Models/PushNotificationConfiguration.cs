/*
 * Category and path pair, both required when the object is initialized.
 */
namespace CYVANO.JobApp.Native.Models;

public class PushNotificationConfiguration
{
    public required string Category { get; set; }
    public required string Path { get; set; }
}
