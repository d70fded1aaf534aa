/*
 * Copies a MAUI Location into a record whose property names and nullability mirror the W3C
 * Geolocation coordinates object.
 */
using Location = Microsoft.Maui.Devices.Sensors.Location;

namespace CYVANO.JobApp.Native.Geolocation
{
    public record GeolocationCoordinates
    {
        public GeolocationCoordinates(Location location)
        {
            Latitude              = location.Latitude;
            Longitude             = location.Longitude;
            Altitude              = location.Altitude;
            // A missing accuracy becomes 0 rather than null.
            Accuracy              = location.Accuracy ?? default;
            // VerticalAccuracy becomes AltitudeAccuracy and Course becomes Heading, following the
            // W3C names.
            AltitudeAccuracy      = location.VerticalAccuracy;
            Heading               = location.Course;
            Speed                 = location.Speed;
        }

        public double  Latitude         { get; init; }
        public double  Longitude        { get; init; }
        public double? Altitude         { get; init; }
        public double  Accuracy         { get; init; }
        public double? AltitudeAccuracy { get; init; }
        public double? Heading          { get; init; }
        public double? Speed            { get; init; }
    }
}
