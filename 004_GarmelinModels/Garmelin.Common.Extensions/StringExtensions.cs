/*
 * String helpers for null checks, truncation, splitting PascalCase words, lenient date parsing and
 * Yes/No text.
 */
using System.Text;

namespace Garmelin.Common.Extensions;

public static class StringExtensions
{
    public static bool IsNullOrEmpty(this string value) => string.IsNullOrEmpty(value);

    public static bool IsNotNullOrEmpty(this string value) => !string.IsNullOrEmpty(value);

    public static string NullIfEmpty(this string value) => string.IsNullOrEmpty(value) ? null : value;

    /// <summary>
    /// Cuts from the start: "Authorization" with maxLength 4 gives "Auth"; null and shorter strings
    /// come back unchanged.
    /// </summary>
    public static string Truncate(this string value, int maxLength) =>
        value == null || value.Length <= maxLength ? value : value.Substring(0, maxLength);

    /// <summary>Splits a PascalCase name into words: "ServiceAuthorization" gives "Service Authorization".</summary>
    public static string PascalCase(this string value)
    {
        if (string.IsNullOrEmpty(value)) return value;
        var sb = new StringBuilder(value.Length + 8);
        for (var i = 0; i < value.Length; i++)
        {
            var c = value[i];
            // A space goes before a capital that follows a lowercase letter, or before the last
            // capital of a run when a lowercase letter follows. For example, "HTMLParser" gives
            // "HTML Parser": the P has an uppercase L before it and a lowercase a after it.
            if (i > 0 && char.IsUpper(c) && (char.IsLower(value[i - 1]) || i + 1 < value.Length && char.IsLower(value[i + 1]) && char.IsUpper(value[i - 1])))
                sb.Append(' ');
            // Only the first character is uppercased, so "serviceAuth" gives "Service Auth".
            sb.Append(i == 0 ? char.ToUpperInvariant(c) : c);
        }
        return sb.ToString();
    }

    /// <summary>
    /// Parses with the current culture and gives null for null, empty or unparsable text, never an
    /// exception.
    /// </summary>
    public static DateTime? ParseDateTimeSafe(this string value) =>
        DateTime.TryParse(value, out var result) ? result : null;

    public static string ToYesNo(this bool value) => value ? "Yes" : "No";

    /// <summary>
    /// A null bool gives an empty string rather than "No".
    /// </summary>
    public static string ToYesNo(this bool? value) => value.HasValue ? value.Value.ToYesNo() : string.Empty;

    public static StringBuilder AppendIf(this StringBuilder builder, bool condition, string value) =>
        condition ? builder.Append(value) : builder;
}
