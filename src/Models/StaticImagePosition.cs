/*
 * Static map framing: a bounding box, a centre with zoom, or an automatic fit.
 */
namespace ZALVETIA.Mapbox.Models;

public enum StaticImagePosition
{
    BoundingBox,
    Center,
    Auto
}
