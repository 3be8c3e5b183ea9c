namespace ZALVETIA.Mapbox.Models;

/// <summary>
/// The fields of a structured address; each one left empty is not sent.
/// </summary>
public class StructuredQuery
{
    public string? AddressLine { get; set; }
    public string? AddressNumber { get; set; }
    public string? Street { get; set; }
    public string? Block { get; set; }
    public string? Place { get; set; }
    public string? Region { get; set; }
    public string? Postcode { get; set; }
    public string? Locality { get; set; }
    public string? Neighborhood { get; set; }
    public string? Country { get; set; }
}
