/*
 * Computes the haversine great-circle distance on a sphere of 3958.8 miles, then converts it by
 * the unit letter.
 */
namespace Garmelin.Common;

public static class Geo
{
    /// <summary>Great-circle distance between two points; unit 'M' miles, 'K' kilometres, 'N' nautical miles.</summary>
    public static double Distance(double lat1, double lon1, double lat2, double lon2, char unit)
    {
        const double radiusMiles = 3958.8;
        double rad(double d) => d * Math.PI / 180;
        var a = Math.Pow(Math.Sin(rad(lat2 - lat1) / 2), 2)
            + Math.Cos(rad(lat1)) * Math.Cos(rad(lat2)) * Math.Pow(Math.Sin(rad(lon2 - lon1) / 2), 2);
        // Math.Min keeps rounding error from pushing the Asin argument above 1.
        var miles = 2 * radiusMiles * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        // The letter is matched in either case, and any letter other than K or N returns miles.
        return char.ToUpperInvariant(unit) switch
        {
            'K' => miles * 1.609344,
            'N' => miles * 0.8684,
            _ => miles
        };
    }
}
