/*
 * Request options for forward geocoding: shared settings live in the base class, and each subclass
 * adds either a free-text query or a structured address. GeocodingAsync chooses URL parameters by
 * the runtime subclass.
 */
using ZALVETIA.Mapbox.Models.Proximity;

namespace ZALVETIA.Mapbox.Models;

public class GeocodingParameters
{
    public int Limit { get; set; } = 5;
    public string? Language { get; set; }
    public IProximity? Proximity { get; set; }
    public bool AutoComplete { get; set; }
    public string? PostCodeOnly { get; set; }
    public IEnumerable<DataType>? Types { get; set; }
}

public class QueryParameters : GeocodingParameters
{
    public string Query { get; set; }
    public string? CountryCode { get; set; }
}

public class StructuredParameters : GeocodingParameters
{
    public StructuredQuery? Query { get; set; }
}
