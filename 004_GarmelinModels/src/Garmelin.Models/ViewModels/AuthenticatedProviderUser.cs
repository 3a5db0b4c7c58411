/*
 * Represents a signed-in provider portal user and converts UTC times into that user's time zone.
 * The constructor copies the names, the email as Username, the billing providers and the
 * notification flag from a ProviderPortalUser, and takes the time zone id as a separate argument.
 * Id, Token and PasswordChangeRequired are left for the caller to set. Both extension methods rely
 * on TimeZone to choose the zone.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class AuthenticatedProviderUser
    {
        public AuthenticatedProviderUser()
        {
        }

        public AuthenticatedProviderUser(ProviderPortalUser providerPortalUser, string timezone)
        {
            FirstName = providerPortalUser.FirstName;
            LastName = providerPortalUser.LastName;
            Username = providerPortalUser.Email;
            BillingProviders = providerPortalUser.BillingProviders;
            PrimaryBillingProvider = providerPortalUser.PrimaryBillingProvider;
            TimeZone = timezone;
            NotifyOfAuthChanges = providerPortalUser.NotifyOfAuthChanges;
        }
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string Token { get; set; }
        public List<BillingProviderInfo> BillingProviders { get; set; }
        public BillingProviderInfo PrimaryBillingProvider { get; set; }
        public bool PasswordChangeRequired { get; set; }
        public string TimeZone { get; set; }
        public bool NotifyOfAuthChanges { get; set; }
    }
    public static class ProviderUserExtensions
    {
        /// <summary>
        /// Falls back to the server's local zone when TimeZone is null or empty. An unrecognized id
        /// makes FindSystemTimeZoneById throw TimeZoneNotFoundException.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneInfo(this AuthenticatedProviderUser user) =>
            string.IsNullOrEmpty(user.TimeZone) ?
                TimeZoneInfo.Local :
                TimeZoneInfo.FindSystemTimeZoneById(user.TimeZone);
        /// <summary>
        /// Returns null for null input. Otherwise it converts, so 14:00 UTC becomes 09:00 in a zone
        /// at UTC-5. A value whose Kind is Local causes ConvertTimeFromUtc to throw.
        /// </summary>
        public static DateTime? UtcToLocalTime(this AuthenticatedProviderUser user, DateTime? dateTime) => dateTime == null ? 
            (DateTime?)null :
            TimeZoneInfo.ConvertTimeFromUtc(dateTime.Value, user.GetTimeZoneInfo());

    }
}
