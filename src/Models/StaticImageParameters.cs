namespace ZALVETIA.Mapbox.Models;

/// <summary>
/// BoundingBox is required for the BoundingBox position and Center for the Center position.
/// </summary>
public class StaticImageParameters
{
    public MapStyle MapStyle { get; set; }
    public StaticImagePosition Position { get; set; }
    public BoundingBox? BoundingBox { get; set; }
    public GeoCoordinate? Center { get; set; }
    public int Zoom { get; set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public bool HighRes { get; set; }
    public int Padding { get; set; }
    public List<PolylineOverlay> Polylines { get; set; } = new();
    public List<MarkerOverlay> Markers { get; set; } = new();
}
