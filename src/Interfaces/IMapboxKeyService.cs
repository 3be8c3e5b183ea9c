/*
 * Supplies the access token that each request sends as access_token.
 */
namespace ZALVETIA.Mapbox.Interfaces;

public interface IMapboxKeyService
{
    string ApiKey();
}
