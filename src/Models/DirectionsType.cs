/*
 * Routing profiles; Walking goes into the request path as walking.
 */
namespace ZALVETIA.Mapbox.Models;

public enum DirectionsType
{
    Driving,
    DrivingTraffic,
    Walking,
    Cycling
}
