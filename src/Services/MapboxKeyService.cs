/*
 * Holds a single access token given at construction and returns it unchanged from every ApiKey
 * call.
 */
using ZALVETIA.Mapbox.Interfaces;

namespace ZALVETIA.Mapbox.Services;

public class MapboxKeyService : IMapboxKeyService
{
    private readonly string _apiKey;

    public MapboxKeyService(string apiKey)
    {
        _apiKey = apiKey;
    }

    public string ApiKey()
    {
        return _apiKey;
    }
}
