/*
 * Display and time-zone helpers for users. Conversions use the user's TimeZone id and fall back to
 * the server's local zone when that id is unset or the user is null.
 */
using Garmelin.Common.Extensions;
using System;

namespace Garmelin.Models
{
    public static class AppUserExtensions
    {
        public static string NameAndSpecialty(this AppUserInfo user) =>
            user?.Specialty == null ? user?.Name ?? "" : user?.Name + " " + user?.Specialty;

        public static string NameAndSpecialty(this AppUser user) =>
            user?.Specialty == null ? user?.Name ?? "" : user?.Name + " " + user?.Specialty;

        public static TimeZoneInfo GetTimeZoneInfo(this AppUser user) =>
            string.IsNullOrEmpty(user?.TimeZone) ? TimeZoneInfo.Local : TimeZoneInfo.FindSystemTimeZoneById(user.TimeZone);

        /// <summary>
        /// Returns null for a null user, whereas LocalTimeToUtc below still converts through the
        /// local zone. A DateTime of kind Local makes the conversion throw.
        /// </summary>
        public static DateTime? UtcToLocalTime(this AppUser user, DateTime? dateTime) =>
            !dateTime.HasValue || user == null ? (DateTime?)null : TimeZoneInfo.ConvertTimeFromUtc((DateTime)dateTime, user.GetTimeZoneInfo());

        public static DateTime? LocalTimeToUtc(this AppUser user, DateTime? dateTime) =>
            !dateTime.HasValue ? (DateTime?)null : TimeZoneInfo.ConvertTimeToUtc((DateTime)dateTime, user.GetTimeZoneInfo());
    }
}
