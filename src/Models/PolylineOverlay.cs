/*
 * A static-image path overlay: an encoded polyline with stroke width, colour and opacity.
 */
namespace ZALVETIA.Mapbox.Models;

public class PolylineOverlay
{
    public string EncodedPolyline { get; set; }
    public int StrokeWidth { get; set; }
    public string Color { get; set; }
    public double StrokeOpacity { get; set; }
}
