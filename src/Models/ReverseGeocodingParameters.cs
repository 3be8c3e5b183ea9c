namespace ZALVETIA.Mapbox.Models;

/// <summary>
/// Only the first feature is handed back, so Limit starts at 1.
/// </summary>
public class ReverseGeocodingParameters
{
    public GeoCoordinate? Coordinates { get; set; }
    public int Limit { get; set; } = 1;
    public IEnumerable<DataType>? Types { get; set; }
}
