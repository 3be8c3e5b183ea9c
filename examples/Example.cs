// Runs each job of the library once on sample input and prints what comes back.
// Against the stand-in: MAPBOX_BASE_URL=http://127.0.0.1:5055/ MAPBOX_ACCESS_TOKEN=any-token dotnet run examples/Example.cs
#:project ../src/ZALVETIA.Mapbox.csproj
#:property PublishAot=false

using ZALVETIA.Mapbox.Models;
using ZALVETIA.Mapbox.Services;

// The base address needs its trailing slash, because relative request paths resolve against it and
// would otherwise drop its last segment.
var baseUrl = Environment.GetEnvironmentVariable("MAPBOX_BASE_URL") ?? "https://api.mapbox.com/";
// With no variable set the token is empty, so the local MapboxStandIn server answers 401 and the
// service throws with the reason phrase.
var token = Environment.GetEnvironmentVariable("MAPBOX_ACCESS_TOKEN") ?? "";
var mapbox = new MapBoxService(new HttpClient { BaseAddress = new Uri(baseUrl) }, new MapboxKeyService(token));

// PostCodeOnly is never sent; the service filters the returned features afterwards and keeps only
// those whose postcode name is SW1A 1AA.
var london = await mapbox.GeocodingAsync(new QueryParameters { Query = "London", CountryCode = "gb", PostCodeOnly = "SW1A 1AA" });
Console.WriteLine($"Geocoding 'London', postcode SW1A 1AA only: {london!.Count} found, {string.Join(", ", london.Select(Postcode))}");

// Locally, 10 Downing Street is the only built-in place whose text holds both Downing Street and
// London, so SW1A 2AA is printed.
var street = await mapbox.GeocodingAsync(new StructuredParameters { Query = new StructuredQuery { Street = "Downing Street", Place = "London" } });
Console.WriteLine($"Structured geocoding 'Downing Street', 'London': {string.Join(", ", street!.Select(Postcode))}");

// GeoCoordinate takes latitude first; the nearest built-in place to this point is the Eiffel
// Tower, giving 75007.
var nearest = await mapbox.ReverseGeocodingAsync(new ReverseGeocodingParameters { Coordinates = new GeoCoordinate(48.8584, 2.2945) });
Console.WriteLine($"Reverse geocoding 48.8584, 2.2945: {Postcode(nearest)}");

var stops = new List<GeoCoordinate> { new(51.503363, -0.127647), new(51.519413, -0.126957), new(51.501364, -0.14189) };
var directions = await mapbox.GetDirectionsAsync(new DirectionsParameters { DirectionsType = DirectionsType.Walking, Coordinates = stops });
var route = directions!.Routes[0];
// Distance arrives in metres and duration in seconds; the tests show 12500 m as 12.50 km and 90000
// s as 25:00:00.
Console.WriteLine($"Walking through three stops: {route.DistanceInKilometers:0.00} km in {route.DurationFormatted}");

var image = new StaticImageParameters
{
    Position = StaticImagePosition.Auto, Width = 600, Height = 400, Padding = 40,
    Polylines = { new PolylineOverlay { EncodedPolyline = route.GeometryPolyline, StrokeWidth = 5, Color = "#ff0000", StrokeOpacity = 0.8 } },
    Markers =
    {
        new MarkerOverlay { Coordinates = stops[0], Size = "s", Label = "a", Color = "#3bb2d0" },
        new MarkerOverlay { Coordinates = stops[^1], Size = "s", Label = "b", Color = "#3bb2d0" }
    }
};
// The URL is relative to the client's base address and already carries the token and the padding.
Console.WriteLine($"Static image URL: {mapbox.BuildStaticImageUrl(image)}");

var bytes = await mapbox.GetStaticImageAsync(image);
var path = Path.Combine(Path.GetTempPath(), "mapbox-example.png");
await File.WriteAllBytesAsync(path, bytes!);
Console.WriteLine($"Static image written to {path}: {bytes!.Length} bytes");

static string? Postcode(MapboxFeature? feature) => feature?.Properties?.Context?.Postcode?.Name;
