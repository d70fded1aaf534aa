/*
 * Error record with a code and message; codes 1 to 3 follow W3C numbering.
 */
namespace CYVANO.JobApp.Native.Geolocation
{
    public record GeolocationPositionError(
        ErrorCodes Code,
        string     Message
    );
    
    public enum ErrorCodes
    {
        PERMISSION_DENIED = 1,
        POSITION_UNAVAILABLE = 2,
        TIMEOUT = 3,
    }
}
