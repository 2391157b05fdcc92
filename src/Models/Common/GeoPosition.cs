/*
 * Stores a GPS fix and measures the distance between two fixes in metres using the spherical law
 * of cosines. DistanceTo checks its argument and then passes both coordinate pairs to
 * DistanceInMetres.
 */
using System;

namespace ValviRel.Mobile.Models.Common
{
    public class GeoPosition
    {
        public GeoPosition() { }

        public GeoPosition(double lat, double lon)
        {
            Latitude = lat;
            Longitude = lon;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Heading { get; set; }
        public double Speed { get; set; }
        public double? Accuracy { get; set; }
        public DateTimeOffset Time { get; set; }

        public double DistanceTo(GeoPosition otherPosition)
        {
            otherPosition = otherPosition ?? throw new ArgumentNullException(nameof(otherPosition));
            return DistanceInMetres(Latitude, Longitude, otherPosition.Latitude, otherPosition.Longitude);
        }

        private static double DistanceInMetres(double lat1, double lon1, double lat2, double lon2)
        {
            // Fixes that differ by less than 0.001 degrees on both axes count as the same place
            // and return 0. For latitude, that is up to about 111 m apart.
            if (Math.Abs(lat1 - lat2) < 0.001 && Math.Abs(lon1 - lon2) < 0.001)
            {
                return 0;
            }

            var theta = lon1 - lon2;

            var dist = Math.Sin(Deg2rad(lat1)) * Math.Sin(Deg2rad(lat2)) + Math.Cos(Deg2rad(lat1)) * Math.Cos(Deg2rad(lat2)) * Math.Cos(Deg2rad(theta));

            dist = Math.Acos(dist);

            // Acos returns NaN when rounding pushes its argument just outside -1..1; in that case
            // the method returns 0.
            if (double.IsNaN(dist))
            {
                return 0;
            }

            dist = Rad2deg(dist);
            // The angle in degrees times 60 gives nautical miles, times 1.1515 gives statute
            // miles, and times 1609.344 gives metres. For example, 1 degree comes to about 111,190
            // m.
            dist = dist * 60 * 1.1515 * 1609.344;
            return dist;
        }

        private static double Deg2rad(double deg)
        {
            return deg * Math.PI / 180.0;
        }

        private static double Rad2deg(double rad)
        {
            return rad / Math.PI * 180.0;
        }

        public override string ToString()
        {
            return
                $"[GeoPosition: Latitude={Latitude}, Longitude={Longitude}, Heading={Heading}, Speed={Speed}, Accuracy={Accuracy}, Time={Time}]";
        }
    }
}
