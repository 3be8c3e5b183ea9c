using System.Globalization;

namespace ZALVETIA.Mapbox.Helpers;

internal static class DoubleExtensions
{
    /// <summary>
    /// Writes the number in the invariant culture, so a comma decimal separator never enters a URL.
    /// </summary>
    internal static string ToFormattedString(this double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }
}
