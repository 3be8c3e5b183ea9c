/*
 * Turns the library's enums into the literal text that MapBoxService puts into request URLs:
 * feature type names, routing profile path segments and map style path segments. An enum value
 * that has no case here throws ArgumentOutOfRangeException.
 */
namespace ZALVETIA.Mapbox.Models;

internal static class DataTypeExtensions
{
    /// <summary>
    /// Both geocoding methods join these values with commas into the types query parameter.
    /// </summary>
    internal static string ApiValue(this DataType dataType)
    {
        return dataType switch
        {
            DataType.Country => "country",
            DataType.Region => "region",
            DataType.PostCode => "postcode",
            DataType.District => "district",
            DataType.Place => "place",
            DataType.Locality => "locality",
            DataType.Neighborhood => "neighborhood",
            DataType.Address => "address",
            DataType.Poi => "poi",
            _ => throw new ArgumentOutOfRangeException(nameof(dataType), dataType, null)
        };
    }

    /// <summary>
    /// Each profile ends with a slash, so GetDirectionsAsync can append the semicolon-separated
    /// coordinate list directly after it.
    /// </summary>
    internal static string ToRoutingProfile(this DirectionsType directionsType)
    {
        return directionsType switch
        {
            DirectionsType.Driving => "mapbox/driving/",
            DirectionsType.DrivingTraffic => "mapbox/driving-traffic/",
            DirectionsType.Walking => "mapbox/walking/",
            DirectionsType.Cycling => "mapbox/cycling/",
            _ => throw new ArgumentOutOfRangeException(nameof(directionsType), directionsType, null)
        };
    }

    /// <summary>
    /// The trailing slash lets BuildStaticImageUrl append "static/" right after the style id.
    /// </summary>
    internal static string ToMapboxStyle(this MapStyle mapStyle)
    {
        return mapStyle switch
        {
            MapStyle.Streets => "streets-v12/",
            MapStyle.Outdoors => "outdoors-v12/",
            MapStyle.Light => "light-v11/",
            MapStyle.Dark => "dark-v11/",
            MapStyle.Satellite => "satellite-v9/",
            MapStyle.SatelliteStreets => "satellite-streets-v12/",
            _ => throw new ArgumentOutOfRangeException(nameof(mapStyle), mapStyle, null)
        };
    }
}
