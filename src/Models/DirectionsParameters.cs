/*
 * Input to GetDirectionsAsync: a routing profile and 2 to 25 waypoints.
 */
namespace ZALVETIA.Mapbox.Models;

public class DirectionsParameters
{
    public DirectionsType DirectionsType { get; set; }
    public List<GeoCoordinate> Coordinates { get; set; } = new();
}
