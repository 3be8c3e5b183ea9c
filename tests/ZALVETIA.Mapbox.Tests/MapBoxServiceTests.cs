/*
 * Exercises MapBoxService against a FakeHandler, so no network is touched. Each test builds the
 * service over an HttpClient with a fixed base address and the token "token", then calls one
 * method. It checks the recorded request's path and query character by character, along with what
 * the service made of the canned body. Two tests switch the current culture to de-DE to show that
 * numbers still go out with a dot. The last two tests pin the failure paths: bad input throws
 * ArgumentException before any request, and a 401 throws with the reason phrase.
 */
using System.Globalization;
using System.Net;
using ZALVETIA.Mapbox.Models;
using ZALVETIA.Mapbox.Models.Proximity;
using ZALVETIA.Mapbox.Services;
using Xunit;

namespace ZALVETIA.Mapbox.Tests;

public class MapBoxServiceTests
{
    /// <summary>
    /// The two features differ only in postcode, with SW1A 1AA first, so a test can tell postcode
    /// filtering apart from first-feature choice.
    /// </summary>
    private const string TwoFeatures =
        """{"features":[{"properties":{"context":{"postcode":{"name":"SW1A 1AA"}}}},{"properties":{"context":{"postcode":{"name":"SW1A 2AA"}}}}]}""";

    /// <summary>
    /// The base ends in a slash, so the service's relative paths land under it and PathAndQuery
    /// starts with /search, /directions or /styles.
    /// </summary>
    private static MapBoxService Service(FakeHandler handler) =>
        new(new HttpClient(handler) { BaseAddress = new Uri("https://api.test/") }, new MapboxKeyService("token"));

    private static string? Postcode(MapboxFeature? feature) => feature?.Properties?.Context?.Postcode?.Name;

    [Fact]
    public async Task FreeTextGeocoding_SendsEveryOptionAndKeepsOnlyThePostcodeAsked()
    {
        var handler = new FakeHandler(TwoFeatures);

        var features = await Service(handler).GeocodingAsync(new QueryParameters
        {
            Query = "10 Downing St",
            CountryCode = "gb",
            Limit = 3,
            Language = "en",
            AutoComplete = true,
            Proximity = new ProximityCoordinates { Coordinates = new GeoCoordinate(51.5072, -0.1276) },
            Types = new[] { DataType.Address, DataType.PostCode },
            PostCodeOnly = "SW1A 2AA"
        });

        // The expected order is token, q with spaces as +, country, limit, language, autocomplete,
        // proximity as longitude then latitude with the comma escaped, and types lowercased and
        // comma-joined.
        Assert.Equal(
            "/search/geocode/v6/forward?access_token=token&q=10+Downing+St&country=gb&limit=3&language=en&autocomplete=true&proximity=-0.1276%2C51.5072&types=address,postcode",
            handler.Requests.Single().RequestUri!.PathAndQuery);
        // PostCodeOnly never reaches the query, and of the two canned features only SW1A 2AA
        // survives.
        Assert.Equal("SW1A 2AA", Postcode(Assert.Single(features!)));
    }

    [Fact]
    public async Task StructuredGeocoding_SendsEachFieldUnderItsQueryName()
    {
        var handler = new FakeHandler(TwoFeatures);

        var features = await Service(handler).GeocodingAsync(new StructuredParameters
        {
            Proximity = new ProximityIp(),
            Query = new StructuredQuery
            {
                AddressLine = "10 Downing St", AddressNumber = "10", Street = "Downing St", Block = "b",
                Place = "London", Region = "England", Postcode = "SW1A 2AA", Locality = "Westminster",
                Neighborhood = "Whitehall", Country = "gb"
            }
        });

        // AddressLine goes out as address_line1, limit=5 is sent although it was never set, and
        // ProximityIp becomes proximity=ip.
        Assert.Equal(
            "/search/geocode/v6/forward?access_token=token&address_line1=10+Downing+St&address_number=10&street=Downing+St&block=b&place=London&region=England&postcode=SW1A+2AA&locality=Westminster&neighborhood=Whitehall&country=gb&limit=5&proximity=ip",
            handler.Requests.Single().RequestUri!.PathAndQuery);
        // With no postcode filter, both canned features are kept.
        Assert.Equal(2, features!.Count);
    }

    [Fact]
    public async Task ReverseGeocoding_WritesInvariantCoordinatesAndHandsBackTheFirstFeature()
    {
        // Under de-DE a culture-bound ToString would write -0,1276, so the expected URL shows that
        // the invariant culture is used.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var parameters = new ReverseGeocodingParameters
        {
            Coordinates = new GeoCoordinate(51.5034, -0.1276),
            Types = new[] { DataType.PostCode }
        };
        var handler = new FakeHandler(TwoFeatures);

        var feature = await Service(handler).ReverseGeocodingAsync(parameters);

        // Longitude comes before latitude, and Limit's default of 1 is sent.
        Assert.Equal("/search/geocode/v6/reverse?access_token=token&longitude=-0.1276&latitude=51.5034&limit=1&types=postcode",
            handler.Requests.Single().RequestUri!.PathAndQuery);
        Assert.Equal("SW1A 1AA", Postcode(feature));
        // An empty body is expected to give null rather than an exception.
        Assert.Null(await Service(new FakeHandler("")).ReverseGeocodingAsync(parameters));
    }

    [Fact]
    public async Task Directions_PutsTheProfileAndPointsInThePathAndParsesTheRoutes()
    {
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        var handler = new FakeHandler(
            """{"code":"Ok","routes":[{"distance":12500,"duration":90000,"geometry":"_p~iF~ps|U"},{"distance":800,"duration":3725,"geometry":"a"}]}""");

        var result = await Service(handler).GetDirectionsAsync(new DirectionsParameters
        {
            DirectionsType = DirectionsType.Walking,
            Coordinates = { new(51.5072, -0.1276), new(51.5, -0.1), new(51.49, -0.09) }
        });

        // Coordinates go into the path as longitude,latitude pairs joined by semicolons, followed
        // by a fixed set of options.
        Assert.Equal(
            "/directions/v5/mapbox/walking/-0.1276,51.5072;-0.1,51.5;-0.09,51.49?access_token=token&alternatives=false&geometries=polyline&overview=simplified&steps=false&notifications=none",
            handler.Requests.Single().RequestUri!.PathAndQuery);
        Assert.Equal("Ok", result!.Code);
        // Distance arrives in metres: 12500 / 1000 = 12.5.
        Assert.Equal(12.5, result.Routes[0].DistanceInKilometers);
        Assert.Equal("_p~iF~ps|U", result.Routes[0].GeometryPolyline);
        // Hours do not wrap at a day: 90000 s is 25 h, and 3725 s is 1 h 2 min 5 s.
        Assert.Equal("25:00:00", result.Routes[0].DurationFormatted);
        Assert.Equal("01:02:05", result.Routes[1].DurationFormatted);
    }

    [Fact]
    public void BuildStaticImageUrl_WritesOverlaysThenPositionSizeAndPadding()
    {
        // BoundingBox(51.4, -0.2, 51.6, -0.1) is written as [-0.2,51.4,-0.1,51.6], so each
        // latitude, longitude pair flips to longitude first.
        var parameters = new StaticImageParameters
        {
            Position = StaticImagePosition.BoundingBox,
            BoundingBox = new BoundingBox(51.4, -0.2, 51.6, -0.1),
            Width = 600,
            Height = 400,
            HighRes = true,
            Padding = 20,
            Polylines =
            {
                new PolylineOverlay { EncodedPolyline = "_p~iF~ps|U", StrokeWidth = 5, Color = "#ff0000", StrokeOpacity = 0.8 },
                new PolylineOverlay { EncodedPolyline = " " }
            },
            Markers =
            {
                new MarkerOverlay { Coordinates = new(51.5, -0.12), Size = "S", Label = "A", Color = "#3bb2d0" },
                new MarkerOverlay { Coordinates = new(51.51, -0.13), UseCustomMarkerIcon = true, CustomMarkerIconUrl = "https://x.test/i.png" },
                new MarkerOverlay { Coordinates = new(0, -0.13), Size = "l", Color = "000" }
            }
        };
        var service = Service(new FakeHandler(""));

        // Overlays are comma-joined: the polyline's ~ and | are escaped, # is dropped from
        // colours, size and label are lowercased, and the icon URL is percent-escaped. Then come
        // the bounds, the size with @2x for HighRes, and the padding after the token.
        Assert.Equal(
            "styles/v1/mapbox/streets-v12/static/path-5+ff0000-0.8(_p%7eiF%7eps%7cU),pin-s-a+3bb2d0(-0.12,51.5),url-https%3a%2f%2fx.test%2fi.png(-0.13,51.51)/[-0.2,51.4,-0.1,51.6]/600x400@2x?access_token=token&padding=20",
            service.BuildStaticImageUrl(parameters));

        parameters.Position = StaticImagePosition.Auto;
        parameters.HighRes = false;
        // Auto is written as the word auto, and without HighRes the @2x suffix is gone.
        Assert.EndsWith(",51.51)/auto/600x400?access_token=token&padding=20", service.BuildStaticImageUrl(parameters));

        parameters.Position = StaticImagePosition.Center;
        parameters.Center = new GeoCoordinate(51.5, -0.12);
        parameters.Zoom = 14;
        parameters.Polylines.Clear();
        parameters.Markers.Clear();
        // Center writes longitude, latitude, zoom and 0; with no overlays their segment vanishes,
        // and padding is omitted even though 20 is still set.
        Assert.Equal("styles/v1/mapbox/streets-v12/static/-0.12,51.5,14,0/600x400?access_token=token",
            service.BuildStaticImageUrl(parameters));
    }

    [Fact]
    public async Task GetStaticImage_AsksSatelliteForJpegAndHandsBackTheBytes()
    {
        var parameters = new StaticImageParameters
        {
            MapStyle = MapStyle.Satellite, Position = StaticImagePosition.Auto, Width = 10, Height = 10
        };
        var handler = new FakeHandler(new byte[] { 1, 2, 3 });

        Assert.Equal(new byte[] { 1, 2, 3 }, await Service(handler).GetStaticImageAsync(parameters));
        var request = handler.Requests.Single();
        // A satellite map asks for JPEG and uses satellite-v9, where the default style above came
        // out as streets-v12.
        Assert.Equal("image/jpeg", request.Headers.Accept.Single().MediaType);
        Assert.StartsWith("/styles/v1/mapbox/satellite-v9/static/auto/10x10", request.RequestUri!.PathAndQuery);

        // A 404 for the image gives null, while a 401 in the last test throws.
        Assert.Null(await Service(new FakeHandler("", HttpStatusCode.NotFound)).GetStaticImageAsync(parameters));
    }

    [Fact]
    public async Task MissingInput_ThrowsArgumentExceptionBeforeAnyRequest()
    {
        var handler = new FakeHandler(TwoFeatures);
        var service = Service(handler);

        await Assert.ThrowsAsync<ArgumentException>(() => service.GeocodingAsync(new QueryParameters { Query = "" }));
        await Assert.ThrowsAsync<ArgumentException>(() => service.GeocodingAsync(new StructuredParameters()));
        // Reverse geocoding needs coordinates, and a longitude of 0 is rejected as well.
        await Assert.ThrowsAsync<ArgumentException>(() => service.ReverseGeocodingAsync(new ReverseGeocodingParameters()));
        await Assert.ThrowsAsync<ArgumentException>(() =>
            service.ReverseGeocodingAsync(new ReverseGeocodingParameters { Coordinates = new(51.5, 0) }));
        // Directions need at least two points and at most 25, so 26 points throw, as does a point
        // at latitude 0.
        await Assert.ThrowsAsync<ArgumentException>(() =>
            service.GetDirectionsAsync(new DirectionsParameters { Coordinates = { new(51.5, -0.1) } }));
        await Assert.ThrowsAsync<ArgumentException>(() => service.GetDirectionsAsync(new DirectionsParameters
        {
            Coordinates = Enumerable.Range(1, 26).Select(i => new GeoCoordinate(51.5, -0.1 * i)).ToList()
        }));
        await Assert.ThrowsAsync<ArgumentException>(() =>
            service.GetDirectionsAsync(new DirectionsParameters { Coordinates = { new(51.5, -0.1), new(0, -0.2) } }));
        // A BoundingBox position without a box throws, and so does a Center position without a
        // centre, the second through the async fetch.
        Assert.Throws<ArgumentException>(() =>
            service.BuildStaticImageUrl(new StaticImageParameters { Position = StaticImagePosition.BoundingBox }));
        await Assert.ThrowsAsync<ArgumentException>(() =>
            service.GetStaticImageAsync(new StaticImageParameters { Position = StaticImagePosition.Center }));
        // No request was recorded, so validation runs before anything is sent.
        Assert.Empty(handler.Requests);
    }

    [Fact]
    public async Task NonSuccessStatus_ThrowsWithTheReasonPhrase()
    {
        var service = Service(new FakeHandler("", HttpStatusCode.Unauthorized));
        var point = new GeoCoordinate(51.5, -0.1);

        // Each call is awaited in turn so that all four failures are collected.
        var errors = new[]
        {
            await Assert.ThrowsAsync<Exception>(() => service.GeocodingAsync(new QueryParameters { Query = "x" })),
            await Assert.ThrowsAsync<Exception>(() => service.ReverseGeocodingAsync(new ReverseGeocodingParameters { Coordinates = point })),
            await Assert.ThrowsAsync<Exception>(() => service.GetDirectionsAsync(new DirectionsParameters { Coordinates = { point, point } })),
            await Assert.ThrowsAsync<Exception>(() => service.GetStaticImageAsync(new StaticImageParameters { Position = StaticImagePosition.Auto }))
        };

        // The message is the reason phrase that HttpResponseMessage supplies for 401 when none is
        // set.
        Assert.All(errors, e => Assert.Equal("Unauthorized", e.Message));
    }
}
