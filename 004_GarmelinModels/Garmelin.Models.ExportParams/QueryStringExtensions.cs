using System.Collections;
using System.Globalization;
using System.Net;

namespace Garmelin.Models.ExportParams;

public static class QueryStringExtensions
{
    /// <summary>The object's public properties that hold a value, as "Name=value&amp;..." (lists repeat the name).</summary>
    public static string FormatPropertiesAsQueryString(this object parameters)
    {
        var pairs = new List<string>();
        foreach (var property in parameters.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
        {
            var value = property.GetValue(parameters);
            var values = value is IEnumerable list && value is not string ? list.Cast<object>() : new[] { value };
            pairs.AddRange(values.Where(v => v != null).Select(v =>
                $"{property.Name}={WebUtility.UrlEncode(Convert.ToString(v, CultureInfo.InvariantCulture))}"));
        }
        return string.Join("&", pairs);
    }
}
