namespace Garmelin.Common.Extensions;

public static class DateTimeExtensions
{
    /// <summary>True when the date lies within the range, ends included; by default only the dates are compared.</summary>
    public static bool IsBetween(this DateTime date, DateTime start, DateTime end, bool compareTime = false) =>
        compareTime ? date >= start && date <= end : date.Date >= start.Date && date.Date <= end.Date;

    public static bool IsBetween(this DateTime? date, DateTime start, DateTime end, bool compareTime = false) =>
        date.HasValue && date.Value.IsBetween(start, end, compareTime);

    public static string ToShortDateString(this DateTime? date) => date?.ToShortDateString() ?? string.Empty;

    public static string ToShortDateTimeString(this DateTime date) => $"{date.ToShortDateString()} {date.ToShortTimeString()}";

    public static string ToShortTimeStringWithAmPm(this DateTime? date) => date?.ToString("h:mm tt") ?? string.Empty;

    public static DateTime FirstDayOfMonth(this DateTime date) => new(date.Year, date.Month, 1, 0, 0, 0, date.Kind);

    public static DateTime LastDayOfMonth(this DateTime date) => date.FirstDayOfMonth().AddMonths(1).AddDays(-1);

    /// <summary>The same date and time with no time zone attached (DateTimeKind.Unspecified).</summary>
    public static DateTime Unspecified(this DateTime date) => DateTime.SpecifyKind(date, DateTimeKind.Unspecified);

    /// <summary>Weeks (fractional) spanned by the two dates, both days counted.</summary>
    public static decimal CountOfWeeksBetween(this DateTime start, DateTime end) =>
        ((decimal)(end.Date - start.Date).TotalDays + 1) / 7M;

    /// <summary>Calendar months the two dates touch, both months counted.</summary>
    public static int CountOfMonthsBetween(this DateTime start, DateTime end) =>
        (end.Year - start.Year) * 12 + end.Month - start.Month + 1;
}
