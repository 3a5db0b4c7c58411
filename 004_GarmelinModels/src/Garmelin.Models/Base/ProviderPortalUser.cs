/*
 * A portal user account entity that links a person to one or more billing providers. Validation
 * reports an error when no billing provider is assigned, and the first assigned provider serves as
 * the user's primary one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Garmelin.Models
{
    public class ProviderPortalUser : BaseEntity, IValidatableObject
    {
        public ProviderPortalUser()
        {
            BillingProviders = new List<BillingProviderInfo>();
            UserRoleIds = new List<string>();
        }

        [Required]
        public string Email { get; set; }
        public string Password { get; set; }
        [Required]
        public string FirstName { get; set; }
        [Required]
        public string LastName { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public bool InActive { get; set; }
        public bool NotifyOfAuthChanges { get; set; }
        public List<string> UserRoleIds { get; set; }
        public List<BillingProviderInfo> BillingProviders { get; set; }
        /// <summary>
        /// Depends on list order, so whoever fills BillingProviders decides the primary by putting
        /// it first. Null when the list is empty.
        /// </summary>
        public BillingProviderInfo PrimaryBillingProvider => BillingProviders.FirstOrDefault();

        public string Name => FirstName + " " + LastName;

        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            // Throws if BillingProviders has been set to null, because the constructor's empty
            // list is the only guard.
            if (BillingProviders.Count == 0)
            {
                yield return new ValidationResult("At least one Billing Provider must be assigned to the user.", new[] { "BillingProviders" });
            }
        }
    }
}
