/*
 * Holds a rectangular map area as a south-west and a north-east corner, built either from two
 * coordinates or from four minimum and maximum latitude and longitude values.
 */
namespace ZALVETIA.Mapbox.Models;

public class BoundingBox
{
    public BoundingBox(GeoCoordinate southWest, GeoCoordinate northEast)
    {
        SouthWest = southWest;
        NorthEast = northEast;
    }

    public BoundingBox(double minLatitude, double minLongitude, double maxLatitude, double maxLongitude)
    {
        SouthWest = new GeoCoordinate(minLatitude, minLongitude);
        NorthEast = new GeoCoordinate(maxLatitude, maxLongitude);
    }

    public GeoCoordinate SouthWest { get; set; }

    public GeoCoordinate NorthEast { get; set; }
}
