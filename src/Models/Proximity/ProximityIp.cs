namespace ZALVETIA.Mapbox.Models.Proximity;

/// <summary>
/// Biases results towards the caller's IP location.
/// </summary>
public class ProximityIp : IProximity
{
}
