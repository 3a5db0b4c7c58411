/*
 * Holds one export row of a member's living situation: name, plan, facility, effective date, note
 * and source.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class MemberLivingSituationExportModel
    {
        /// <summary>
        /// Only three properties carry Display labels, and the others keep their property names.
        /// Here ExternalMemberId is shown as MemberId.
        /// </summary>
        [Display(Name = "MemberId")]
		public string ExternalMemberId { get; set; }

        public string LastName { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string Plan { get; set; }

        [Display(Name = "Living Situation")]
        public string LivingSituationLocation { get; set; }

        public string Facility { get; set; }

        /// <summary>
        /// Non-nullable, so an unset effective date reads as DateTime.MinValue.
        /// </summary>
        [Display(Name = "Effective Date")]
        public DateTime EffectiveDate { get; set; }

        public string Note { get; set; }

        public string Source { get; set; }
    }
}
