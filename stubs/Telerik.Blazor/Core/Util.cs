// Stands in for Telerik UI for Blazor (not served by NuGet): helpers shared by the stand-in components.
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace Telerik.Blazor.Components
{
    internal interface IPopupHost { void SetPopup(string width, string height); }

    internal static class Util
    {
        // Inline looks, so windows and popups are usable without a theme stylesheet.
        public const string Overlay = "position:fixed;inset:0;background:rgba(0,0,0,.35);";
        public const string Panel = "background:#fff;color:#212529;border:1px solid #c8c8c8;border-radius:4px;box-shadow:0 4px 16px rgba(0,0,0,.25);";
        public const string Bar = "padding:.5em 1em;border-bottom:1px solid #e0e0e0;";
        public const string Pad = "padding:1em;";
        public static string Item(bool selected) => "padding:.25em .5em;" + (selected ? "background:#dbe7fb;" : "");

        public static string Cls(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));

        public static string Size(string v) => string.IsNullOrEmpty(v) ? null : v.All(char.IsDigit) ? v + "px" : v.TrimEnd(';');

        public static string Style(string width, string height = null) =>
            (width == null ? "" : $"width:{Size(width)};") + (height == null ? "" : $"height:{Size(height)};");

        public static string Css<T>(EditContext ec, Expression<Func<T>> expr) =>
            ec != null && expr != null ? ec.FieldCssClass(FieldIdentifier.Create(expr)) : null;

        // Passes a new value to the caller and tells the EditForm about it, so validation runs.
        public static async Task Set<T>(EventCallback<T> changed, T value, EditContext ec, Expression<Func<T>> expr)
        {
            await changed.InvokeAsync(value);
            if (ec != null && expr != null) ec.NotifyFieldChanged(FieldIdentifier.Create(expr));
        }

        public static object Prop(object item, string field) => string.IsNullOrEmpty(field) ? item : GridData.Get(item, field);

        public static string Text(object item, string field) => Convert.ToString(Prop(item, field), CultureInfo.CurrentCulture);

        public static T To<T>(object o)
        {
            if (o is T t) return t;
            if (o == null || o is string s && s.Length == 0) return default;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum) return (T)(o is string es ? Enum.Parse(type, es) : Enum.ToObject(type, o));
            if (type == typeof(string)) return (T)(object)Convert.ToString(o, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(o, type, CultureInfo.CurrentCulture);
        }

        public static bool Same<T>(T a, T b) => EqualityComparer<T>.Default.Equals(a, b);

        public static string DateText(object v, string format) => v is DateTime d ? d.ToString(format, CultureInfo.InvariantCulture) : null;

        public static DateTime? ParseDate(string s) =>
            DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;

        // List components: a plain item (string, number, enum) is its own text and value, else TextField/ValueField ("Text"/"Value").
        public static bool Simple(Type t) => Type.GetTypeCode(Nullable.GetUnderlyingType(t) ?? t) != TypeCode.Object;
        public static TValue ValueOf<TItem, TValue>(TItem item, string field) => To<TValue>(Simple(typeof(TItem)) ? item : Prop(item, field ?? "Value"));
        public static string TextOf<TItem>(TItem item, string field) =>
            Simple(typeof(TItem)) ? Convert.ToString(item, CultureInfo.CurrentCulture) : Text(item, field ?? "Text");

        // An emptied date input leaves a non-nullable value as it was.
        public static bool KeepsValue<T>(DateTime? d) => d == null && default(T) != null;
    }
}
