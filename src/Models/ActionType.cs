/*
 * Four user actions; the implicit values run 0 to 3.
 */
namespace CYVANO.JobApp.Native.Models;

public enum ActionType
{
    Preferences,
    FAQ,
    Feedback,
    Logout
}
