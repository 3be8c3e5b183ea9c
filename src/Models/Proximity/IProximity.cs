namespace ZALVETIA.Mapbox.Models.Proximity;

/// <summary>
/// Marks the forms of proximity bias that geocoding sends.
/// </summary>
public interface IProximity
{
}
