/*
 * Declares the client's calls: forward geocoding, reverse geocoding to one feature, directions,
 * and a static map either built as a URL or fetched as image bytes.
 */
using ZALVETIA.Mapbox.Models;

namespace ZALVETIA.Mapbox.Interfaces;

public interface IMapboxService
{
    Task<List<MapboxFeature>?> GeocodingAsync(GeocodingParameters parameters);

    Task<MapboxFeature?> ReverseGeocodingAsync(ReverseGeocodingParameters parameters);

    Task<MapboxDirectionsResult?> GetDirectionsAsync(DirectionsParameters parameters);

    string BuildStaticImageUrl(StaticImageParameters parameters);

    Task<byte[]?> GetStaticImageAsync(StaticImageParameters parameters);
}
