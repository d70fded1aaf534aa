/*
 * Message carrying a notification intent's Category extra, which MainActivity sends and which may
 * be null.
 */
namespace CYVANO.JobApp.Native.Models;

public class NavigateFromPushNotification
{
    public string NotificationCategory { get; }

    public NavigateFromPushNotification(string notificationCategory)
    {
        NotificationCategory = notificationCategory;
    }
}
