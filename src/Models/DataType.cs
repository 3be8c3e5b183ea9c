/*
 * Feature kinds that a geocoding request can be restricted to through types.
 */
namespace ZALVETIA.Mapbox.Models;

public enum DataType
{
    Country,
    Region,
    PostCode,
    District,
    Place,
    Locality,
    Neighborhood,
    Address,
    Poi
}
