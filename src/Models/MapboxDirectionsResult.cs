/*
 * JSON shapes for a directions response, mapped through System.Text.Json property names, with
 * helpers that turn a route's seconds and meters into a TimeSpan, an hours:minutes:seconds string
 * and kilometers.
 */
using System.Text.Json.Serialization;

namespace ZALVETIA.Mapbox.Models
{
    public class MapboxDirectionsResult
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("routes")] 
        public List<MapboxRoute> Routes { get; set; } = new();
    }

    public class MapboxRoute
    {
        [JsonPropertyName("distance")]
        public double Distance { get; set; }
        
        [JsonPropertyName("duration")]        
        public double Duration { get; set; }
        
        [JsonPropertyName("geometry")]
        public string GeometryPolyline { get; set; }
        
        public TimeSpan DurationTime => TimeSpan.FromSeconds(Duration);
        /// <summary>
        /// Total hours are cast to int, so durations over a day keep counting upward, e.g. 90061
        /// seconds gives "25:01:01".
        /// </summary>
        public string DurationFormatted => $@"{(int)DurationTime.TotalHours:00}:{DurationTime:mm\:ss}";
        
        public double DistanceInKilometers => Distance / 1000;
    }
}
