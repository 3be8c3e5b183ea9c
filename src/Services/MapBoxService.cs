/*
 * Wraps Mapbox HTTP APIs for forward and reverse geocoding, routing directions and static map
 * images. Each method builds a relative URL by string concatenation, inserts the access token from
 * IMapboxKeyService and sends the request through the injected HttpClient, so that client needs a
 * base address to resolve against. Successful JSON bodies are deserialized into model types. A
 * non-success status throws a plain Exception carrying the reason phrase. BuildStaticImageUrl only
 * produces the URL, while GetStaticImageAsync sends it and returns the image bytes.
 */
using System.Text.Json;
using ZALVETIA.Mapbox.Helpers;
using ZALVETIA.Mapbox.Interfaces;
using ZALVETIA.Mapbox.Models;
using ZALVETIA.Mapbox.Models.Proximity;
using System.Web;

namespace ZALVETIA.Mapbox.Services
{
    public class MapBoxService : IMapboxService
    {
        private readonly IMapboxKeyService _mapboxKeyService;
        private readonly HttpClient _httpClient;

        public MapBoxService(HttpClient httpClient, IMapboxKeyService mapboxKeyService)
        {
            _mapboxKeyService = mapboxKeyService;
            _httpClient = httpClient;
        }

        /// <summary>
        /// Builds a v6 forward geocoding query. The runtime type of the parameters decides the
        /// search part: QueryParameters adds q and an optional country, StructuredParameters adds
        /// each non-empty address field, and a plain GeocodingParameters instance adds neither.
        /// Returns the feature list, filtered by postcode when PostCodeOnly is set, or null when
        /// the body deserializes to null.
        /// </summary>
        public async Task<List<MapboxFeature>?> GeocodingAsync(GeocodingParameters parameters)
        {
            var key = _mapboxKeyService.ApiKey();

            var endpoint = $"search/geocode/v6/forward?access_token={key}";

            if (parameters is QueryParameters queryParams)
            {
                if (string.IsNullOrEmpty(queryParams.Query))
                {
                    throw new ArgumentException("Query is required");
                }

                // URL-encoding keeps spaces, ampersands and commas in the search text from
                // breaking the query string.
                endpoint += $"&q={HttpUtility.UrlEncode(queryParams.Query)}";

                if (!string.IsNullOrEmpty(queryParams.CountryCode))
                {
                    endpoint += $"&country={queryParams.CountryCode}";
                }
            }

            // This is a separate if rather than else-if. Because the two classes are sibling
            // subclasses, at most one of the checks can match.
            if (parameters is StructuredParameters structuredParams)
            {
                // Only a null Query object is rejected. A query whose fields are all empty passes
                // and sends no address parameters.
                if (structuredParams.Query == null)
                {
                    throw new ArgumentException("Query is required");
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.AddressLine))
                {
                    endpoint += $"&address_line1={HttpUtility.UrlEncode(structuredParams.Query.AddressLine)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.AddressNumber))
                {
                    endpoint += $"&address_number={HttpUtility.UrlEncode(structuredParams.Query.AddressNumber)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Street))
                {
                    endpoint += $"&street={HttpUtility.UrlEncode(structuredParams.Query.Street)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Block))
                {
                    endpoint += $"&block={HttpUtility.UrlEncode(structuredParams.Query.Block)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Place))
                {
                    endpoint += $"&place={HttpUtility.UrlEncode(structuredParams.Query.Place)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Region))
                {
                    endpoint += $"&region={HttpUtility.UrlEncode(structuredParams.Query.Region)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Postcode))
                {
                    endpoint += $"&postcode={HttpUtility.UrlEncode(structuredParams.Query.Postcode)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Locality))
                {
                    endpoint += $"&locality={HttpUtility.UrlEncode(structuredParams.Query.Locality)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Neighborhood))
                {
                    endpoint += $"&neighborhood={HttpUtility.UrlEncode(structuredParams.Query.Neighborhood)}";
                }

                if (!string.IsNullOrEmpty(structuredParams.Query.Country))
                {
                    endpoint += $"&country={HttpUtility.UrlEncode(structuredParams.Query.Country)}";
                }
            }

            // Limit is always sent, and it defaults to 5 from GeocodingParameters.
            endpoint += $"&limit={parameters.Limit}";

            if (!string.IsNullOrEmpty(parameters.Language))
            {
                endpoint += $"&language={parameters.Language}";
            }

            if (parameters.AutoComplete)
            {
                endpoint += "&autocomplete=true";
            }

            // ProximityIp sends the literal "ip", and ProximityCoordinates sends a
            // longitude,latitude pair. Any other IProximity implementation adds nothing.
            if (parameters.Proximity != null)
            {
                if (parameters.Proximity is ProximityIp)
                {
                    endpoint += "&proximity=ip";
                }

                if (parameters.Proximity is ProximityCoordinates proximityCoordinates)
                {
                    var coordinates = proximityCoordinates.Coordinates;
                    // A zero latitude or longitude skips proximity entirely, so points on the
                    // equator or the prime meridian are never sent.
                    if (coordinates.Latitude != 0 && coordinates.Longitude != 0)
                    {
                        // The invariant culture keeps a dot as the decimal separator whatever the
                        // thread culture is. Longitude comes first, joined by an encoded comma,
                        // e.g. latitude 48.85 and longitude 2.35 give proximity=2.35%2C48.85.
                        var latitude = coordinates.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        var longitude = coordinates.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        endpoint += $"&proximity={longitude}%2C{latitude}";
                    }
                }
            }

            // A null Types collection becomes an empty list, so the types parameter is simply
            // omitted.
            var types = parameters.Types?.Select(x => x.ApiValue()).ToList() ?? new List<string>();
            if (types.Any())
            {
                var typesString = string.Join(",", types);
                endpoint += $"&types={typesString}";
            }

            // A new request message is created for every call, because an HttpRequestMessage can
            // be sent only once.
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, endpoint);
            var response = await _httpClient.SendAsync(requestMessage);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();
                var mapboxResult = JsonSerializer.Deserialize<MapboxResult>(result);
                var features = mapboxResult?.Features;
                // The postcode filter runs on the client after the response arrives. It keeps only
                // features whose context postcode name equals PostCodeOnly under exact,
                // case-sensitive string equality, and it can leave an empty list.
                if (!string.IsNullOrEmpty(parameters.PostCodeOnly) && mapboxResult != null)
                {
                    if (mapboxResult.Features?.Count > 0)
                    {
                        features = features?.Where(x => x.Properties?.Context?.Postcode?.Name == parameters.PostCodeOnly)
                            .ToList();
                    }
                }

                return features;
            }

            // A failed status throws a general Exception carrying the HTTP reason phrase, not an
            // HttpRequestException.
            throw new Exception(response.ReasonPhrase ?? "Mapbox response is null");
        }

        /// <summary>
        /// Looks up features at a single point and returns only the first one, or null when the
        /// body is empty or contains no features.
        /// </summary>
        public async Task<MapboxFeature?> ReverseGeocodingAsync(ReverseGeocodingParameters parameters)
        {
            var key = _mapboxKeyService.ApiKey();

            var endpoint = $"search/geocode/v6/reverse?access_token={key}";
            
            // A zero in either component counts as missing, so points exactly on the equator or
            // the prime meridian are rejected.
            if (parameters.Coordinates == null || parameters.Coordinates.Latitude == 0 || parameters.Coordinates.Longitude == 0)
            {
                throw new ArgumentException("Coordinates are required");
            }

            var latitude = parameters.Coordinates.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture);
            var longitude = parameters.Coordinates.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // Reverse geocoding takes longitude and latitude as separate named parameters, both
            // formatted with the invariant culture.
            endpoint += $"&longitude={longitude}&latitude={latitude}&limit={parameters.Limit}";

            // Add optional parameters
            var types = parameters.Types?.Select(x => x.ApiValue()).ToList() ?? new List<string>();
            if (types.Any())
            {
                var typesString = string.Join(",", types);
                endpoint += $"&types={typesString}";
            }

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, endpoint);
            var response = await _httpClient.SendAsync(requestMessage);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();
                // An empty success body returns null here, because JsonSerializer would throw on
                // empty input.
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }

                var mapboxResult = JsonSerializer.Deserialize<MapboxResult>(result);
                return mapboxResult?.Features?.FirstOrDefault();
            }

            throw new Exception(response.ReasonPhrase ?? "Mapbox response is null");
        }

        /// <summary>
        /// Requests a single route through 2 to 25 waypoints in list order. Returns the
        /// deserialized response, or null for an empty body.
        /// </summary>
        public async Task<MapboxDirectionsResult?> GetDirectionsAsync(DirectionsParameters parameters)
        {
            var key = _mapboxKeyService.ApiKey();
            var endpoint = $"directions/v5/{parameters.DirectionsType.ToRoutingProfile()}";
            var coordinates = "";
            if (parameters.Coordinates.Count < 2 || parameters.Coordinates.Count > 25)
            {
                throw new ArgumentException("Coordinates must be between 2 and 25");
            }

            foreach (var coordinate in parameters.Coordinates)
            {
                // One zero coordinate rejects the whole request rather than skipping that point.
                if (coordinate.Latitude == 0 || coordinate.Longitude == 0)
                {
                    throw new ArgumentException("Coordinates cannot be zero");
                }

                // Each point is appended as "longitude,latitude;", e.g. two points give
                // "mapbox/driving/lonA,latA;lonB,latB" once the last semicolon is trimmed.
                var latitude = coordinate.Latitude.ToFormattedString();
                var longitude = coordinate.Longitude.ToFormattedString();

                coordinates += $"{longitude},{latitude};";
            }

            // The trailing semicolon is removed before the query string is added. The fixed
            // options request one route with no alternatives, polyline geometry (read into
            // MapboxRoute.GeometryPolyline), a simplified overview, no steps and no notifications.
            endpoint += coordinates.TrimEnd(';');

            // Add optional parameters
            endpoint +=
                $"?access_token={key}&alternatives=false&geometries=polyline&overview=simplified&steps=false&notifications=none";

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, endpoint);
            var response = await _httpClient.SendAsync(requestMessage);

            if (response.IsSuccessStatusCode)
            {
                var result = await response.Content.ReadAsStringAsync();
                if (string.IsNullOrEmpty(result))
                {
                    return null;
                }

                return JsonSerializer.Deserialize<MapboxDirectionsResult>(result);
            }

            throw new Exception(response.ReasonPhrase ?? "Mapbox response is null");
        }

        /// <summary>
        /// Assembles a relative static-image URL in this order: style, overlays, position, size,
        /// access token, padding. Validation checks only the input required by the chosen Position.
        /// </summary>
        public string BuildStaticImageUrl(StaticImageParameters parameters)
        {
            if (parameters.Position == StaticImagePosition.BoundingBox && parameters.BoundingBox == null)
            {
                throw new ArgumentException("BoundingBox is required when Position is BoundingBox");
            }

            if (parameters.Position == StaticImagePosition.Center && parameters.Center == null)
            {
                throw new ArgumentException("Center coordinates are required when Position is Center");
            }

            // "static/" follows the style's trailing slash, e.g. Streets gives
            // styles/v1/mapbox/streets-v12/static/.
            var endpoint = $"styles/v1/mapbox/{parameters.MapStyle.ToMapboxStyle()}static/";

            // Both overlay builders end every entry with a comma, so the path ends in one whenever
            // any overlay was written.
            endpoint += BuildPolylineOverlays(parameters.Polylines);
            endpoint += BuildMarkerOverlays(parameters.Markers);

            // The trailing comma becomes the slash that separates overlays from the position. With
            // no overlays, the path already ends in "static/" and is left unchanged.
            if (endpoint.EndsWith(","))
            {
                endpoint = endpoint.TrimEnd(',') + "/";
            }

            // The bounding box is written as [south-west longitude, south-west latitude,
            // north-east longitude, north-east latitude].
            if (parameters.Position == StaticImagePosition.BoundingBox)
            {
                endpoint +=
                    $"[{parameters.BoundingBox.SouthWest.Longitude.ToFormattedString()},{parameters.BoundingBox.SouthWest.Latitude.ToFormattedString()},{parameters.BoundingBox.NorthEast.Longitude.ToFormattedString()},{parameters.BoundingBox.NorthEast.Latitude.ToFormattedString()}]/";
            }
            else if (parameters.Position == StaticImagePosition.Center)
            {
                // The center form is longitude,latitude,zoom followed by a fixed 0.
                endpoint +=
                    $"{parameters.Center.Longitude.ToFormattedString()},{parameters.Center.Latitude.ToFormattedString()},{parameters.Zoom},0/";
            }
            else
            {
                // Any Position other than BoundingBox or Center falls through to this branch, not
                // only Auto.
                endpoint +=
                    "auto/"; // Means that the image will be centered on the polyline or markers that you've drawn
            }

            // The size is written as WIDTHxHEIGHT, with @2x appended for high-resolution output,
            // e.g. 600x400@2x.
            endpoint += $"{parameters.Width}x{parameters.Height}";

            if (parameters.HighRes)
            {
                endpoint += "@2x";
            }

            // The token is added only after the path is complete, because it opens the query
            // string.
            var key = _mapboxKeyService.ApiKey();
            endpoint += $"?access_token={key}";

            // Add padding if necessary
            if (parameters.Position == StaticImagePosition.BoundingBox ||
                parameters.Position == StaticImagePosition.Auto)
            {
                // Center requests never carry padding.
                endpoint += $"&padding={parameters.Padding}";
            }

            return endpoint;
        }

        /// <summary>
        /// Emits one "path-width+color-opacity(encoded polyline)," entry per overlay whose polyline
        /// is not blank. For example, width 5 and color "#ff0000" start the entry with
        /// path-5+ff0000-. The # is stripped, and the polyline is URL-encoded so its characters
        /// cannot break the URL path.
        /// </summary>
        private string BuildPolylineOverlays(List<PolylineOverlay> overlays)
        {
            var polylines = "";
            if (overlays.Count == 0)
            {
                return "";
            }

            foreach (var overlay in overlays)
            {
                if (!string.IsNullOrWhiteSpace(overlay.EncodedPolyline))
                {
                    polylines += $"path-{overlay.StrokeWidth}+{overlay.Color.Replace("#", "")}-{overlay.StrokeOpacity.ToFormattedString()}";
                    polylines += $"({HttpUtility.UrlEncode(overlay.EncodedPolyline)}),";
                }
            }

            return polylines;
        }

        /// <summary>
        /// Emits one entry per marker with nonzero coordinates. A custom marker becomes
        /// "url-encodedUrl(lon,lat),", and any other marker becomes
        /// "pin-size[-label]+color(lon,lat),". Size and label are lower-cased and # is removed from
        /// the color, e.g. size "L", label "A" and color "#00ff00" give pin-l-a+00ff00.
        /// </summary>
        private string BuildMarkerOverlays(List<MarkerOverlay> markers)
        {
            var markerIcons = "";
            if (markers.Count == 0)
            {
                return "";
            }

            foreach (var marker in markers)
            {
                // A marker with a null or zero coordinate is dropped without an error.
                if (marker.Coordinates != null && marker.Coordinates.Latitude != 0 && marker.Coordinates.Longitude != 0)
                {
                    // If the custom flag is set but no URL is given, the marker falls back to the
                    // standard pin.
                    if (marker.UseCustomMarkerIcon && !string.IsNullOrEmpty(marker.CustomMarkerIconUrl))
                    {
                        markerIcons += $"url-{HttpUtility.UrlEncode(marker.CustomMarkerIconUrl)}({marker.Coordinates.Longitude.ToFormattedString()},{marker.Coordinates.Latitude.ToFormattedString()}),";
                        continue;
                    }
                    
                    markerIcons += $"pin-{marker.Size.ToLower()}";

                    if (!string.IsNullOrWhiteSpace(marker.Label))
                    {
                        markerIcons += $"-{marker.Label.ToLower()}";
                    }

                    markerIcons += $"+{marker.Color.Replace("#", "")}";
                    markerIcons += $"({marker.Coordinates.Longitude.ToFormattedString()},{marker.Coordinates.Latitude.ToFormattedString()}),";
                }
            }

            return markerIcons;
        }

        /// <summary>
        /// Fetches the image bytes for the URL that BuildStaticImageUrl produces. A 404 returns
        /// null instead of throwing, and any other failure status throws.
        /// </summary>
        public async Task<byte[]?> GetStaticImageAsync(StaticImageParameters parameters)
        {
            // Set the Accept header based on whether or not the map style is satellite
            var acceptHeader = parameters.MapStyle == MapStyle.Satellite ? "image/jpeg" : "image/png";
            
            var requestUri = BuildStaticImageUrl(parameters);
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, requestUri);
            // Only the plain Satellite style asks for JPEG. SatelliteStreets and every other style
            // request PNG.
            requestMessage.Headers.Add("Accept", acceptHeader);

            var response = await _httpClient.SendAsync(requestMessage);
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
            {
                return null;
            }
            
            if (response.IsSuccessStatusCode)
            {
                // The whole image body is read into memory as a single byte array.
                return await response.Content.ReadAsByteArrayAsync();
            }

            throw new Exception(response.ReasonPhrase ?? "Mapbox response is null");
        }
    }
}
