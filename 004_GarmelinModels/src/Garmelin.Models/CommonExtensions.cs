using System.Reflection;
using System.ComponentModel.DataAnnotations;
using Garmelin.Models.ViewModels;
using static Garmelin.Models.Claim;
using Garmelin.Master.Models;


namespace Garmelin.Models
{
    /// <summary>
    /// Note pattern for  [TypeOf].IsNullableEnum()
    /// </summary>
    public static class Extensions
    {
        public static AuthorizationFrequency Current(this IEnumerable<AuthorizationFrequency> frequencies)
        {
            // Returns the latest entry already in effect; future-dated entries are skipped, and
            // null is returned when the list is empty or every date is after today. E.g. Jan 1 and
            // Jun 1 of this year plus Jan 1 of next year, checked in July: the Jun 1 entry.
            return frequencies.OrderByDescending(f => f.EffectiveDate).FirstOrDefault(e => e.EffectiveDate <= DateTime.Today);
        }
        public static string ToShortId(this string id)
        {
            // Keeps the text after the first hyphen; with no hyphen IndexOf gives -1, so the whole
            // string comes back. "abc-123" becomes "123", and null or empty becomes "".
            return !string.IsNullOrEmpty(id)? id.Substring(id.IndexOf("-") + 1) : "";
        }
        public static string FormatAsPhone(this string phone)
        {
            // Only 10-character input is formatted: "5551234567" becomes "(555) 123-4567". Null
            // and every other length are returned unchanged.
            return string.IsNullOrEmpty(phone) || phone.Length != 10 ? phone : $"({phone.Substring(0, 3)}) {phone.Substring(3, 3)}-{phone.Substring(6)}";
        }
        public static string FormatAsPhone(this string phone, PhoneType type)
        {
            // Same as above, plus the first letter of the enum name, e.g. "(555) 123-4567 H".
            return string.IsNullOrEmpty(phone) || phone.Length != 10 ? phone : $"({phone.Substring(0, 3)}) {phone.Substring(3, 3)}-{phone.Substring(6)} {type.ToString().Substring(0, 1)}";
        }
        public static string Format(this Phone phone, bool includeType = true, bool abreviateType = true)
        {
            if (phone?.Number == null) return "";

            // Numbers that are not exactly 10 characters are shown as stored.
            string toReturn = phone.Number.Length == 10 ? $"({phone.Number.Substring(0, 3)}) {phone.Number.Substring(3, 3)}-{phone.Number.Substring(6)}" : phone.Number;
            if (includeType && phone.Type != PhoneType.None)
            {
                // The short form is the first letter of the enum name; the long form uses the
                // Display attribute when there is one.
                string ptype = abreviateType ? phone.Type.ToString().Substring(0, 1) : phone.Type.GetDisplayName();
                toReturn += " " + ptype;
            }
            return toReturn;
        }
        public static string AsSummaryDisplay(this SimpleAddress simpleAddress)
        {
            // State is not checked, so an address holding only a state still counts as empty.
            if (String.IsNullOrEmpty(simpleAddress.Address1)
                && String.IsNullOrEmpty(simpleAddress.Address2)
                && String.IsNullOrEmpty(simpleAddress.City)
                && String.IsNullOrEmpty(simpleAddress.Zip))
            {
                return string.Empty;
            }
            else
            {
                return $"{simpleAddress.Address1} {simpleAddress.Address2} {simpleAddress.City} {simpleAddress.State} {simpleAddress.Zip.FormatAsZip()}";
            }

        }
        

        #region String Formatters
        /// <summary>
        /// Adds SSN formatting to the input string.
        /// </summary>
        /// <param name="ssn">The SSN string to format</param>
        /// <returns></returns>
        public static string FormatAsSsn(this string ssn)
        {
            // "123456789" becomes "123-45-6789"; any other length is returned unchanged.
            return string.IsNullOrEmpty(ssn) || ssn.Length != 9 ? ssn : $"{ssn.Substring(0, 3)}-{ssn.Substring(3, 2)}-{ssn.Substring(5)}";
        }
        public static string FormatAsMbi(this string mbi)
        {
            // An 11-character MBI is split 4-3-4; other lengths are returned unchanged.
            return string.IsNullOrEmpty(mbi) || mbi.Length != 11 ? mbi : $"{mbi.Substring(0, 4)}-{mbi.Substring(4, 3)}-{mbi.Substring(7)}";
        }
        public static string FormatAsIcd10Code(this string code)
        {
            // The dot goes after the third character: "A011" becomes "A01.1". Codes of three
            // characters or fewer are returned unchanged.
            return string.IsNullOrEmpty(code) || code.Length <= 3 ? code : $"{code.Substring(0, 3) }.{code.Substring(3, code.Length - 3)}";
        }
        public static string FormatAsZip(this string zip)
        {
            // Only a 9-character zip, ignoring trailing spaces, is split: "123456789" becomes
            // "12345-6789".
            return string.IsNullOrEmpty(zip) || zip.TrimEnd().Length != 9 ? zip : $"{zip.Substring(0, 5)}-{zip.Substring(5, zip.Length - 5)}";
        }
        public static string? NormalizeZipPlus4(this string? zip, string defaultPlus4 = "0000")
        {
            if (zip is null) return null;
            //Remove hyphen
            zip = zip.Replace("-", "");
            // Hyphens are removed first, so "12345-6789" comes back as "123456789". Only a 5-digit
            // zip gets the default suffix: "12345" becomes "123450000".
            if (zip.Length != 5) return zip;
            else return zip + defaultPlus4;
        }
        public static string FormatAsTaxId(this string taxId)
        {
            // A 9-character tax id is split 2-7: "123456789" becomes "12-3456789".
            return string.IsNullOrEmpty(taxId) || taxId.Trim().Length != 9 ? taxId : $"{taxId.Substring(0, 2)}-{taxId.Substring(2, taxId.Length - 2)}";
        }

        /// <summary>
        /// Convert a string containing only numbers and decimal point to a double, 
        /// with empty string or null converting to 0
        /// </summary>
        public static double ToDouble(this string input)
        {
            if (String.IsNullOrEmpty(input)) return 0;
            // A failed parse leaves output at 0, so unparseable text also gives 0. Parsing uses
            // the current culture.
            double.TryParse(input, out double output);
            return output;
        }
        #endregion

        #region DateTime Formatters
        /// <summary>
        /// Convert a DateTime value to a DateOnly value
        /// </summary>
        public static DateOnly ToDateOnly(this DateTime d)
        {
            return DateOnly.FromDateTime(d);
        }

        /// <summary>
        /// Convert a NULLABLE DateTime value to a NULLABLE DateOnly value
        /// </summary>
        public static DateOnly? ToDateOnly(this DateTime? d)
        {
            return d.HasValue ? DateOnly.FromDateTime(d.Value) : null;
        }

        /// <summary>
        /// When a date does not specify a time, the DateTimeKind will be "Unspecified." In order to allow times 
        /// to be compared, the time is adjusted. 
        /// </summary>
        public static DateTime AssignCurrentUtcTime(this DateTime dt)
        {
            // Keeps the calendar date, takes the hour, minute and second from the current UTC
            // time, and marks the result as UTC.
            return new DateTime(dt.Year, dt.Month, dt.Day, DateTime.UtcNow.Hour, DateTime.UtcNow.Minute, DateTime.UtcNow.Second, DateTimeKind.Utc);
        }

        public static DateTime AdjustDateToCurrentUtcTime(this DateTime dt)
        {
            // Only non-default values at exactly midnight are adjusted; default(DateTime) and
            // values that already have a time are returned unchanged.
            return (dt != default && dt.TimeOfDay == TimeSpan.Zero) ? dt.AssignCurrentUtcTime() : dt;
        }
        public static string FormatAsDateRange(this DateTime? fromDate, DateTime? toDate)
        {
            string toReturn = "";
            // With a null fromDate and a non-null toDate, the text starts with " - ". When both
            // are null the result is "".
            if (fromDate != null) toReturn = $"{fromDate:M/d/yy}";
            // Equal dates show once, e.g. "1/5/24"; different dates show as "1/5/24 - 1/9/24".
            if (fromDate != toDate) toReturn += $" - {toDate:M/d/yy}";
            return toReturn;
        }
        public static string FormatAsDateRange(this DateTime fromDate, DateTime? toDate)
        {
            string toReturn = $"{fromDate:M/d/yy}";
            // A null toDate differs from fromDate, so the text ends with " - ".
            if (fromDate != toDate) toReturn += $" - {toDate:M/d/yy}";
            return toReturn;
        }
        #endregion

        #region Enum Helpers
        /// <summary>
        /// Get's all of the values of the enum in an IEnumerable<T>
        /// </summary>
        public static IEnumerable<T> Get<T>()
        {
            
            return ((T[])Enum.GetValues(typeof(T))).Cast<T>();
        }

        /// <summary>
        /// Checks to see if the string is the name of an enum value
        /// </summary>
        public static bool IsEnum<T>(this string s)
        {
            // Matches enum names exactly, including case.
            return Enum.IsDefined(typeof(T), s);
        }
        /// <summary>
        /// Will return a nullable Enum. Null if not found. 
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <param name="s">String input</param>
        public static T? ToEnumSafe<T>(this string s) where T : struct
        {
            if (s != null && s.IsEnum<T>())
            {
                return (T)Enum.Parse(typeof(T), s);
            }
            return null;
        }
        /// <summary>
        /// Will return a list of EnumModels for the provided enum values in the order they're provided
        /// </summary>
        public static List<EnumModel<T>> GetEnumModels<T>(params T[] enums) where T : System.Enum
        {
            return enums.Select(e => new EnumModel<T>(e)).ToList();
        }

        /// <summary>
        /// Will return a list of EnumModels for the type provided, optionally sorted alphabetically
        /// </summary>
        /// <param name="alphaSort">True by default</param>
        /// <returns></returns>
        public static List<EnumModel<T>> GetEnumModels<T>(bool alphaSort = true) where T : System.Enum
        {
            List<EnumModel<T>> models = new List<EnumModel<T>>();
            // Distinct keeps one entry per underlying value when several names share it.
            foreach (var fieldInfo in typeof(T).GetEnumValues().Cast<object>().Distinct())
            {
                models.Add(new EnumModel<T>()
                {
                    DisplayField = ((Enum)fieldInfo).GetDisplayName(),
                    ValueField = (T)fieldInfo
                });
            }
            // Sorting uses the display text, not the numeric value.
            return alphaSort? models.OrderBy(m => m.DisplayField).ToList() : models.ToList();
        }
        /// <summary>
        /// Will return a list of EnumModels for the type provided, optionally sorted alphabetically
        /// </summary>
        /// <param name="alphaSort">True by default</param>
        /// <returns></returns>
        public static List<EnumModel<T>> GetEnumModels<T>(this IEnumerable<T> enums, bool alphaSort = true) where T : System.Enum
        {
            var models = enums.Select(e => new EnumModel<T>(e));

            return alphaSort ? models.OrderBy(m => m.DisplayField).ToList() : models.ToList(); 
        }

        /// <summary>
        /// Checks whether the type is a nullable enum type i.e. Nullable<T> where T is an enum
        /// <para>
        /// Returns false if the type is not a nullable type.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Example output: while iterating over the properties of ClaimFacility, PropertyInfo for Model has Type System.Type<System.Nullable`1[Garmelin.Models.TypeOfBill]>
        /// </remarks>
        public static bool IsNullableEnum(this Type t)
        {
            Type? u = Nullable.GetUnderlyingType(t);
            // A plain enum type returns false, because it has no Nullable underlying type.
            return (u != null) && u.IsEnum;
        }
        /// <summary>
        /// Gets all of the ToString() values of T as strings with spacing between words note pattern
        /// </summary>
        private static IEnumerable<string> GetDisplayNames<T>()
        {
            List<string> options = new List<string>();
            foreach (T val in Get<T>())
            {
                var t = (object)val as Enum;
                var display = ((Enum)t!).GetDisplayName();
                options.Add(display);
            }
            return options;
        }
        public static string GetDisplayName(this Enum value, bool emptyStringForNonMatchingValue = false)
        {
            if (value == null) return "";
            string name = value.ToString();

            // A value with no matching named field, such as a combination of flags or an undefined
            // number, finds no field. It keeps its ToString text unless the caller asks for an
            // empty string.
            FieldInfo fieldInfo = value.GetType().GetField(name);
            if (fieldInfo != null)
            {
                DisplayAttribute[] attrs = (DisplayAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    name = attrs[0].Name;
                }
            }
            else if(emptyStringForNonMatchingValue)
            {
                name = "";
            }
            return name;
        }
        public static string GetDisplayName<T>(this T? value) where T : struct
        {
            // The two-argument call resolves to the overload below, which uses an empty string for
            // null.
            return GetDisplayName(value, "");
        }
        public static string GetDisplayName<T>(this T? value, string nullDisplay="") where T : struct
        {
            if (!value.HasValue) return nullDisplay;
            string name = value.ToString();

            // GetType on a nullable boxes the value to the enum type, so the lookup finds the
            // enum's own fields.
            FieldInfo fieldInfo = value.GetType().GetField(name); 
            if (fieldInfo != null)
            {
                DisplayAttribute[] attrs = (DisplayAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayAttribute), false);
                if (attrs != null && attrs.Length > 0)
                {
                    name = attrs[0].Name;
                }
            }
            return name;
        }
        public class EnumModel<T> where T : System.Enum
        {
            public EnumModel()
            {
            }
            public EnumModel(T enumValue)
            {
                DisplayField = ((Enum)enumValue).GetDisplayName();
                ValueField = enumValue;
            }
            public string DisplayField { get; set; }
            public T ValueField { get; set; }
        }
        #endregion
    }
}
