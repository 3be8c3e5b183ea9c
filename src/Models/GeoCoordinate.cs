/*
 * A mutable latitude and longitude pair. The service methods treat a zero in either component as
 * missing.
 */
namespace ZALVETIA.Mapbox.Models
{
    public class GeoCoordinate
    {
        public GeoCoordinate() {}

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
