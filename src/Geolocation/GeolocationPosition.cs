/*
 * Pairs a coordinates record with a timestamp held as a long.
 */
namespace CYVANO.JobApp.Native.Geolocation
{
    public record GeolocationPosition(
        GeolocationCoordinates Coords,
        long                   Timestamp
    );
}
