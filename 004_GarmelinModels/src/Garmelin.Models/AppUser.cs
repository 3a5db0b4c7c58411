/*
 * Defines the stored user account and AppUserInfo, a light copy of its identity fields for
 * embedding in other records. An AppUserInfo is built from an AppUser either by its constructor or
 * by the explicit cast.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace Garmelin.Models
{
    public class AppUser : BaseEntity
    {
        [Required]
        public string Email { get; set; }
        /// <summary>
        /// A null FirstName renders as empty, so the name then starts with a space.
        /// </summary>
        public string Name => this.FirstName + " " + this.LastName;
        public string FirstName { get; set; }
        [Required]
        public string LastName { get; set; }
        public bool IsCaseManager { get; set; }
        public string Specialty { get; set; }
        public string Phone { get; set; }
        public string ReportsToAppUserId { get; set; }
        [Required]
        public string TimeZone { [return: NotNull] get; set; }
        public bool Active { get; set; }
        public DateTime LastLoginDate { get; set; }
        public string OtherId { get; set; }

        /// <summary>
        /// Accepts exactly ten digits, or a value that is empty or only whitespace.
        /// </summary>
        [RegularExpression("^[0-9]{10}$|^\\s*$", ErrorMessage = "NPI is invalid")]
        public string Npi { get; set; }
        public List<string> UserRoleIds { get; set; }

        public AppUser()
        {
            // Starts empty so role ids can be added without a null check.
            this.UserRoleIds = new List<string>();
        }
    }

    public class AppUserInfo
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Name => this.FirstName + " " + this.LastName;
        
        public string Specialty { get; set; }

        /// <summary>
        /// A null user leaves every field null. The explicit cast below goes through here, so
        /// casting null yields an empty object rather than null.
        /// </summary>
        public AppUserInfo(AppUser user)
        {
            if (user != null)
            {
                this.Id = user.Id;
                this.FirstName = user.FirstName;
                this.LastName = user.LastName;
                this.Specialty = user.Specialty;
                this.Email = user.Email;
            }
        }

        public AppUserInfo()
        {
        }

        public static explicit operator AppUserInfo(AppUser appUser)
        {
            return new AppUserInfo(appUser);
        }
    }
}
