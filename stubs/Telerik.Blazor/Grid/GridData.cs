// Stand-in for Telerik UI for Blazor (not served by NuGet): reading, writing, formatting, sorting and filtering
// item values by field path ("A.B"), as the grid and the list components need.
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.Reflection;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    /// <summary>
    /// Reads and writes item values by dotted property path through reflection. Each (type, name)
    /// lookup is cached, and a property declared on the type itself wins over an inherited one of
    /// the same name. Get gives null as soon as any step is null or missing. Sort chains
    /// OrderBy/ThenBy with one comparer that puts nulls first, compares same-typed IComparable
    /// values directly and otherwise compares their strings. Matches ORs a composite's children and
    /// tests a plain filter with a case-insensitive contains.
    /// </summary>
    internal static class GridData
    {
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> props = new();
        static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        static PropertyInfo Prop(Type t, string name) => props.GetOrAdd((t, name), k =>
            k.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.Name == k.Item2 && p.GetIndexParameters().Length == 0)
                .OrderBy(p => p.DeclaringType == k.Item1 ? 0 : 1).FirstOrDefault());

        public static object Get(object item, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            foreach (var name in path.Split('.'))
            {
                if (item == null) return null;
                item = Prop(item.GetType(), name)?.GetValue(item);
            }
            return item;
        }

        // The declared property at the end of a path, from the item type.
        public static PropertyInfo PathProp(Type t, string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            PropertyInfo p = null;
            foreach (var name in path.Split('.'))
            {
                if (t == null) return null;
                p = Prop(t, name);
                t = p?.PropertyType;
            }
            return p;
        }

        public static bool Set(object item, string path, object value)
        {
            var names = path.Split('.');
            for (int i = 0; i < names.Length - 1 && item != null; i++) item = Get(item, names[i]);
            var p = item == null ? null : Prop(item.GetType(), names[^1]);
            if (p == null || !p.CanWrite) return false;
            p.SetValue(item, value);
            return true;
        }

        public static T Clone<T>(T item) => item == null ? item : (T)memberwiseClone.Invoke(item, null);

        public static string Format(object value, string format) =>
            value == null ? "" : string.IsNullOrEmpty(format) ? Convert.ToString(value, CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, format, value);

        public static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(DateOnly) || t == typeof(TimeOnly) || t == typeof(Guid);
        }

        // Text from an editor input to the property's type; false when it does not parse.
        public static bool TryParse(object raw, Type t, out object value)
        {
            value = null;
            var s = raw as string;
            var u = Nullable.GetUnderlyingType(t);
            if (raw == null || s == "") return u != null || !t.IsValueType;
            try
            {
                t = u ?? t;
                value = raw is bool b ? b : t.IsEnum ? Enum.Parse(t, s) : t == typeof(DateTime) ? DateTime.Parse(s, CultureInfo.InvariantCulture)
                    : t == typeof(DateOnly) ? DateOnly.Parse(s, CultureInfo.InvariantCulture) : t == typeof(Guid) ? Guid.Parse(s)
                    : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException) { return false; }
        }

        public static readonly IComparer<object> Comparer = Comparer<object>.Create((a, b) =>
        {
            if (a == null || b == null) return a == null ? (b == null ? 0 : -1) : 1;
            if (a is IComparable c && a.GetType() == b.GetType()) return c.CompareTo(b);
            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture);
        });

        public static IEnumerable<T> Sort<T>(IEnumerable<T> items, IEnumerable<(string Member, bool Desc)> keys)
        {
            IOrderedEnumerable<T> q = null;
            foreach (var (m, desc) in keys)
            {
                Func<T, object> key = i => Get(i, m);
                q = q == null ? (desc ? items.OrderByDescending(key, Comparer) : items.OrderBy(key, Comparer))
                    : (desc ? q.ThenByDescending(key, Comparer) : q.ThenBy(key, Comparer));
            }
            return q ?? items;
        }

        public static bool Matches(object item, IFilterDescriptor filter)
        {
            switch (filter)
            {
                case CompositeFilterDescriptor c:
                    return c.FilterDescriptors.Any(f => Matches(item, f));
                case FilterDescriptor f:
                    var text = Convert.ToString(Get(item, f.Member), CultureInfo.CurrentCulture) ?? "";
                    var search = Convert.ToString(f.Value, CultureInfo.CurrentCulture) ?? "";
                    return text.Contains(search, StringComparison.CurrentCultureIgnoreCase);
                default:
                    return true;
            }
        }

        public static decimal? Sum(IEnumerable items, string field)
        {
            decimal sum = 0;
            foreach (var i in items)
                if (Get(i, field) is IConvertible v) sum += Convert.ToDecimal(v, CultureInfo.InvariantCulture);
            return sum;
        }
    }
}
