using Garmelin.Common.Extensions;

namespace Garmelin.Models.ExportParams;

public static class QueryStringExtensions
{
    /// <summary>The object's public properties that hold a value, as "Name=value&amp;..." (lists repeat the name).</summary>
    public static string FormatPropertiesAsQueryString(this object parameters) =>
        parameters.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
            .ToDictionary(p => p.Name, p => p.GetValue(parameters)).ToQueryString();
}
