// A plain stand-in for the Mapbox web API, not the real service, so that the library and its example
// run on a machine that can't reach it. No geocoder, router or map renderer is rebuilt: geocoding
// searches a small built-in list of places, directions join the points given by great-circle legs,
// and a static map is a blank PNG of the size asked for. Every answer is computed from the request.
// Start: dotnet run stubs/MapboxStandIn.cs -- --urls http://127.0.0.1:5055
#:sdk Microsoft.NET.Sdk.Web
#:property PublishAot=false
#:package SkiaSharp@4.157.0
#:package SkiaSharp.NativeAssets.Linux.NoDependencies@4.157.0

using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SkiaSharp;

var places = new Place[]
{
    new("10 Downing Street", "10 Downing Street, London SW1A 2AA, United Kingdom", "SW1A 2AA", "address", -0.127647, 51.503363),
    new("Buckingham Palace", "Buckingham Palace, London SW1A 1AA, United Kingdom", "SW1A 1AA", "poi", -0.14189, 51.501364),
    new("British Museum", "Great Russell Street, London WC1B 3DG, United Kingdom", "WC1B 3DG", "poi", -0.126957, 51.519413),
    new("Eiffel Tower", "5 Avenue Anatole France, 75007 Paris, France", "75007", "poi", 2.294481, 48.85837),
    new("Brandenburg Gate", "Pariser Platz, 10117 Berlin, Germany", "10117", "poi", 13.377704, 52.516275),
    new("Empire State Building", "350 5th Avenue, New York, NY 10118, United States", "10118", "address", -73.985664, 40.748441),
};
string[] structuredFields = ["address_line1", "address_number", "street", "block", "place", "region", "postcode", "locality", "neighborhood", "country"];
var metresPerSecond = new Dictionary<string, double> { ["driving"] = 13.9, ["driving-traffic"] = 10, ["walking"] = 1.4, ["cycling"] = 4.2 };

var app = WebApplication.CreateBuilder(args).Build();

app.Use(async (context, next) =>
{
    if (string.IsNullOrEmpty(context.Request.Query["access_token"]))
    {
        context.Response.StatusCode = StatusCodes.Status401Unauthorized;
        return;
    }

    await next();
});

app.MapGet("search/geocode/v6/forward", (HttpRequest request) =>
{
    var q = request.Query["q"].ToString();
    var wanted = q.Length > 0
        ? q.Split([' ', ','], StringSplitOptions.RemoveEmptyEntries)
        : structuredFields.Select(field => request.Query[field].ToString()).Where(value => value.Length > 0).ToArray();
    // Only the words of q, or the structured field values, narrow the search here; country,
    // language, proximity and autocomplete are ignored, whereas Mapbox filters or biases by them.
    var found = places.Where(place => wanted.All(word => place.Text.Contains(word, StringComparison.OrdinalIgnoreCase)));
    return Features(request, found, 5);
});

app.MapGet("search/geocode/v6/reverse", (HttpRequest request) =>
{
    var longitude = Number(request.Query["longitude"]);
    var latitude = Number(request.Query["latitude"]);
    return Features(request, places.OrderBy(place => Metres(longitude, latitude, place.Longitude, place.Latitude)), 1);
});

app.MapGet("directions/v5/mapbox/{profile}/{coordinates}", (string profile, string coordinates) =>
{
    if (!metresPerSecond.TryGetValue(profile, out var speed))
    {
        return Results.NotFound();
    }

    var points = coordinates.Split(';').Select(pair => pair.Split(',')).Select(pair => (Longitude: Number(pair[0]), Latitude: Number(pair[1]))).ToList();
    var distance = points.Zip(points.Skip(1), (a, b) => Metres(a.Longitude, a.Latitude, b.Longitude, b.Latitude)).Sum();
    // A route carries only distance, duration and geometry, the duration is distance over a fixed
    // speed per profile, and the geometries, overview and alternatives options are ignored; the
    // Mapbox Directions API also returns legs, weight and waypoints.
    return Results.Json(new { code = "Ok", routes = new[] { new { distance, duration = distance / speed, geometry = Polyline(points) } } });
});

app.MapGet("styles/v1/mapbox/{style}/static/{**rest}", (string rest) =>
{
    var size = Regex.Match(rest, @"(\d+)x(\d+)(@2x)?$");
    if (!size.Success)
    {
        return Results.NotFound();
    }

    var scale = size.Groups[3].Success ? 2 : 1;
    using var bitmap = new SKBitmap(int.Parse(size.Groups[1].Value) * scale, int.Parse(size.Groups[2].Value) * scale);
    bitmap.Erase(SKColors.White);
    // Style, overlays, position and padding are ignored, and the answer is always a PNG whatever
    // the Accept header asks; Mapbox draws the real map.
    return Results.File(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray(), "image/png");
});

app.Run();

IResult Features(HttpRequest request, IEnumerable<Place> found, int defaultLimit)
{
    var types = request.Query["types"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries);
    var limit = int.TryParse(request.Query["limit"], out var given) ? given : defaultLimit;
    var features = found.Where(place => types.Length == 0 || types.Contains(place.Type)).Take(limit).Select(place => new
    {
        type = "Feature",
        geometry = new { type = "Point", coordinates = new[] { place.Longitude, place.Latitude } },
        properties = new
        {
            name = place.Name,
            full_address = place.Address,
            feature_type = place.Type,
            context = new { postcode = new { name = place.Postcode } }
        }
    });
    return Results.Json(new { type = "FeatureCollection", features });
}

static double Number(string? text) => double.Parse(text ?? "", CultureInfo.InvariantCulture);

// Great-circle distance in metres (haversine, mean Earth radius).
static double Metres(double longitude1, double latitude1, double longitude2, double latitude2)
{
    static double Radians(double degrees) => degrees * Math.PI / 180;
    var a = Math.Pow(Math.Sin(Radians(latitude2 - latitude1) / 2), 2) +
            Math.Cos(Radians(latitude1)) * Math.Cos(Radians(latitude2)) * Math.Pow(Math.Sin(Radians(longitude2 - longitude1) / 2), 2);
    return 2 * 6371008.8 * Math.Asin(Math.Sqrt(a));
}

// Encoded polyline, precision 5: latitude then longitude of each point as a zigzag delta in 5-bit chunks.
static string Polyline(IEnumerable<(double Longitude, double Latitude)> points)
{
    var text = new StringBuilder();
    long lastLatitude = 0, lastLongitude = 0;
    foreach (var (longitude, latitude) in points)
    {
        long lat = (long)Math.Round(latitude * 1e5), lon = (long)Math.Round(longitude * 1e5);
        foreach (var delta in new[] { lat - lastLatitude, lon - lastLongitude })
        {
            var value = delta < 0 ? ~(delta << 1) : delta << 1;
            for (; value >= 0x20; value >>= 5)
            {
                text.Append((char)((0x20 | (value & 0x1f)) + 63));
            }

            text.Append((char)(value + 63));
        }

        (lastLatitude, lastLongitude) = (lat, lon);
    }

    return text.ToString();
}

record Place(string Name, string Address, string Postcode, string Type, double Longitude, double Latitude)
{
    public string Text => $"{Name} {Address}";
}
