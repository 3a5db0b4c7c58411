using System.Net;

namespace Garmelin.Common.Extensions;

public static class CollectionExtensions
{
    public static IEnumerable<T> WhereIf<T>(this IEnumerable<T> source, bool condition, Func<T, bool> predicate) =>
        condition ? source.Where(predicate) : source;

    public static bool IsNullOrEmpty<T>(this IEnumerable<T> source) => source == null || !source.Any();

    public static bool ContainsDuplicates<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) =>
        source.GroupBy(key).Any(g => g.Count() > 1);

    /// <summary>The item whose date is the latest one on or before today.</summary>
    public static T GetCurrent<T>(this IEnumerable<T> source, Func<T, DateTime> effectiveDate) =>
        source.Where(i => effectiveDate(i) <= DateTime.Today).OrderByDescending(effectiveDate).FirstOrDefault();

    public static string ToCommaSeparatedString<T>(this IEnumerable<T> source) =>
        source == null ? string.Empty : string.Join(", ", source.Where(i => i != null));

    /// <summary>Removes every item that is not one of <paramref name="keep"/>.</summary>
    public static void RemoveAllExcept<T>(this List<T> list, IEnumerable<T> keep)
    {
        var kept = keep.ToHashSet();
        list.RemoveAll(i => !kept.Contains(i));
    }

    /// <summary>"key=value&amp;key2=value2" with URL-encoded keys and values; null values are left out.</summary>
    public static string ToQueryString<TValue>(this IDictionary<string, TValue> parameters) =>
        parameters == null ? string.Empty : string.Join("&", parameters
            .Where(p => p.Value != null)
            .SelectMany(p => (p.Value is System.Collections.IEnumerable list && p.Value is not string ? list.Cast<object>() : new object[] { p.Value })
                .Select(v => $"{WebUtility.UrlEncode(p.Key)}={WebUtility.UrlEncode(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture))}")));

    /// <summary>Makes a new <typeparamref name="TDest"/> for each item and lets <paramref name="map"/> fill it through a dynamic view.</summary>
    public static IEnumerable<TDest> DynamicMap<TSource, TDest>(this IEnumerable<TSource> source, Action<TSource, dynamic> map)
    {
        foreach (var item in source)
        {
            var dest = Activator.CreateInstance<TDest>();
            map(item, dest);
            yield return dest;
        }
    }
}
