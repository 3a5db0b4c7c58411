/*
 * Defines one row of a care status export. Each Display attribute gives the property a readable
 * label to use in place of its name. The row joins enrollment data with one care status record:
 * its record type, its effective and end dates, and its status and reason texts.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class CareStatusExportModel
    {  
        /// <summary>
        /// Label and property name differ here and in several other places, so search by label text
        /// when tracing an exported column back to code.
        /// </summary>
        [Display(Name = "Member ID")]
        public string ExternalMemberId { get; set; }

        [Display(Name = "Member Name")]
        public string MemberName { get; set; }

        [Display(Name = "Enrollment Plan")]
        public string EnrollmentPlan { get; set; }

        /// <summary>
        /// The intake date is a DateOnly, while the active, effective and end dates are DateTime,
        /// so any formatting must handle both types.
        /// </summary>
        [Display(Name = "Enrollment Intake Date")]
        public DateOnly? EnrollmentIntakeDate { get; set; }

        [Display(Name = "Enrollment Active Date")]
        public DateTime? EnrollmentActiveDate { get; set; }

        [Display(Name = "Record Type")]
        public string RecordType { get; set; }

        /// <summary>
        /// Non-nullable, so an unset effective date reads as DateTime.MinValue. EndDate, by
        /// contrast, may be null.
        /// </summary>
        [Display(Name = "Effective Date")]
        public DateTime EffectiveDate { get; set; }

        [Display(Name = "End Date")]
        public DateTime? EndDate { get; set; }

        [Display(Name = "CIM Status")]
        public string CimStatus { get; set; }

        [Display(Name = "Submission Status")]
        public string SubmissionStatus { get; set; }

        [Display(Name = "Care Setting Status")]
        public string CareSettingStatus { get; set; }

        [Display(Name = "Open Status")]
        public string OpenStatus { get; set; }

        [Display(Name = "Close Status")]
        public string CloseStatus { get; set; }

        [Display(Name = "Close Reason")]
        public string CloseReason { get; set; }

        [Display(Name = "Secondary Close Reason")]
        public string SecondaryCloseReason { get; set; }

        [Display(Name = "Program Status")]
        public string ProgramStatus { get; set; }

        [Display(Name = "MFP Status")]
        public string MfpStatus { get; set; }

        [Display(Name = "MOU Status")]
        public string MouStatus { get; set; }

        /// <summary>
        /// A bool, so it exports as true or false and defaults to false.
        /// </summary>
        [Display(Name = "Self Determination")]
        public bool SelfDetermination { get; set; }
    }
}
