/*
 * Export request parameter objects, labelled and validated through DataAnnotations: Display gives
 * each input its label and Required marks the inputs that must be present. Two classes set
 * defaults in their constructors. In the others, DateTime properties stay DateTime.MinValue,
 * strings and lists stay null and bools stay false until they are assigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

#nullable disable

namespace Garmelin.Models.ExportParams
{
    public class PatientPingExportParams
    {
        /// <summary>
        /// Required rejects null, empty and whitespace-only strings by default, so validation fails
        /// unless a plan id is supplied.
        /// </summary>
        [Required]
        [Display(Name = "Benefit Plan")]
        public string BenefitPlanId { get; set; }
        [Display(Name = "Include Inactive")]
        public bool IncludeInactive { get; set; }
    }

    public class PaymentsToAuthsByMemberParams
    {
        public PaymentsToAuthsByMemberParams()
        {
            // DateTime.Today has no time of day. AddMonths clamps the day to the end of a shorter
            // month, so the 31st of one month gives the last day of the month before.
            Month = DateTime.Today.AddMonths(-1);
            BenefitPlanId = "benefitplan-1-A";
        }

        [Display(Name = "Month")]
        public DateTime Month { get; set; }
        [Display(Name = "Benefit Plan")]
        [Required]
        public string BenefitPlanId { get; set; }
    }

    public class AuthExportParams
    {
        [Display(Name = "Start Date")]
        public DateTime StartDate { get; set; }
        [Display(Name = "End Date (Current Frequency As Of)")]
        public DateTime EndDate { get; set; }
        [Display(Name = "Benefit Plan")]
        public string BenefitPlanId { get; set; }
    }
    public class ServiceAuthChangedExportParams
    {
        public ServiceAuthChangedExportParams()
        {
            // A new instance covers the last seven days, from midnight seven days ago to midnight
            // today.
            this.StartDate = DateTime.Today.AddDays(-7);
            this.EndDate = DateTime.Today;
        }
        [Display(Name = "Start Date")]
        public DateTime StartDate { get; set; }
        [Display(Name = "End Date")]
        public DateTime EndDate { get; set; }
        [Display(Name = "Benefit Plan")]
        public string BenefitPlanId { get; set; }
    }

    public class HhaxAuthExportParams
    {
        [Display(Name = "Full File (not just changes)")]
        public bool FullFile { get; set; }
    }

    public class EnrollmentExportParams
    {
        [Display(Name = "Start Date")]
        public DateTime StartDate { get; set; }
        [Display(Name = "End Date")]
        public DateTime EndDate { get; set; }
        /// <summary>
        /// It has no initializer, so it is null rather than empty until it is assigned.
        /// </summary>
        [Display(Name = "Benefit Plans")]
        public List<string> BenefitPlanIds { get; set; }
    }

    public class NoteExportParams
    {
        [Display(Name = "Service Start Date")]
        public DateTime ServiceStartDate { get; set; }
        /// <summary>
        /// Nullable, unlike ServiceStartDate, so the end of the range can be left unset.
        /// </summary>
        [Display(Name = "Service End Date")]
        public DateTime? ServiceEndDate { get; set; }
        [Required]
        [Display(Name = "Member ID")]
        public string ExternalMemberId { get; set; }
        [Display(Name = "Note Type")]
        public string NoteTypeId { get; set; }
        [Display(Name = "Exclude Voided")]
        public bool ExcludeVoided { get; set; }
    }
}
