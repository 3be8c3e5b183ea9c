namespace ZALVETIA.Mapbox.Models.Proximity;

/// <summary>
/// Biases results towards a point.
/// </summary>
public class ProximityCoordinates : IProximity
{
    public GeoCoordinate Coordinates { get; set; }
}
