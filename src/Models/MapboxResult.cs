/*
 * Maps only the part of a geocoding answer that is read here, which is each feature's postcode
 * name under properties.context.postcode. Every level is nullable, so a missing object
 * deserialises to null and callers reach the name through a chain of ?. steps.
 */
using System.Text.Json.Serialization;

namespace ZALVETIA.Mapbox.Models
{
    public class MapboxResult
    {
        [JsonPropertyName("features")]
        public List<MapboxFeature>? Features { get; set; }
    }

    public class MapboxFeature
    {
        [JsonPropertyName("properties")]
        public MapboxFeatureProperties? Properties { get; set; }
    }

    public class MapboxFeatureProperties
    {
        [JsonPropertyName("context")]
        public MapboxContext? Context { get; set; }
    }

    public class MapboxContext
    {
        [JsonPropertyName("postcode")]
        public MapboxContextItem? Postcode { get; set; }
    }

    public class MapboxContextItem
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }
    }
}
