/*
 * A static-image pin with size, label and colour, or a custom icon URL instead.
 */
namespace ZALVETIA.Mapbox.Models;

public class MarkerOverlay
{
    public GeoCoordinate? Coordinates { get; set; }
    public bool UseCustomMarkerIcon { get; set; }
    public string? CustomMarkerIconUrl { get; set; }
    public string Size { get; set; }
    public string? Label { get; set; }
    public string Color { get; set; }
}
