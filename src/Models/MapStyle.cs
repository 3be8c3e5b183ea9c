/*
 * Static map styles; Streets is sent as streets-v12 and Satellite as satellite-v9.
 */
namespace ZALVETIA.Mapbox.Models;

public enum MapStyle
{
    Streets,
    Outdoors,
    Light,
    Dark,
    Satellite,
    SatelliteStreets
}
