/*
 * Models one medication on a member's list, with validation attributes, and a per-assessment
 * record of how it was submitted. Both constructors set a new Guid and the current UTC time as
 * CreatedDate. A copy made with the copy constructor is therefore a distinct entry and not the
 * same one. Status is worked out from StartDate and EndDate against today's local date and is left
 * out of JSON.
 */
using Garmelin.Models.DataAnnotations;
using Garmelin.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Garmelin.Models
{
    public class Medication
    {
        public Medication()
        {
            Guid = System.Guid.NewGuid();
            CreatedDate = DateTime.UtcNow;
        }

        /// <summary>
        /// Copies every editable field from the source but gives the copy a new Guid and
        /// CreatedDate. SubmissionInfos is not copied and stays null.
        /// </summary>
        public Medication(Medication medication)
        {
            Name = medication.Name;
            Dose = medication.Dose;
            DoseUnit = medication.DoseUnit;
            Route = medication.Route;
            Frequency = medication.Frequency;
            Prn = medication.Prn;
            LastPrnDoseDate = medication.LastPrnDoseDate;
            HerbalSupplement = medication.HerbalSupplement;
            Comments = medication.Comments;
            Purpose = medication.Purpose;
            Prescriber = medication.Prescriber;
            PrescriberInfo = medication.PrescriberInfo;
            Pharmacy = medication.Pharmacy;
            PharmacyInfo = medication.PharmacyInfo;
            StartDate = medication.StartDate;
            EndDate = medication.EndDate;
            Sequence = medication.Sequence;
            Guid = System.Guid.NewGuid();
            CreatedDate = CreatedDate = DateTime.UtcNow;
        }
        [Required]
        public string Name { get; set; }
        [Required]
        public decimal? Dose { get; set; }
        [Required]
        public DoseUnit? DoseUnit { get; set; }
        [Required]
        public MedicationRoute? Route { get; set; }
        [Required]
        public MedicationFrequency? Frequency { get; set; }
        [Required]
        public bool Prn { get; set; }
        /// <summary>
        /// LastPrnDoseDate is mandatory only when Prn is true.
        /// </summary>
        [RequiredIf("Prn", "true")]
        public DateTime? LastPrnDoseDate { get; set; }
        [Required]
        public bool HerbalSupplement { get; set; }
        public string Comments { get; set; }
        [Required]
        public string Purpose { get; set; }
        [Required]
        public string Prescriber { get; set; }
        public MedicationPrescriberModel PrescriberInfo { get; set; }
        [Required]
        public string Pharmacy { get; set; }
        public MedicationPharmacyModel PharmacyInfo { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int Sequence { get; set; }
        public Guid? Guid { get; set; }
        public DateTime? CreatedDate { get; set; }

        public List<MedicationSubmissionInfo> SubmissionInfos { get; set; }

        /// <summary>
        /// Active when the medication has started by today and has no end date, or ends today or
        /// later. Otherwise it is Historical, which includes future start dates.
        /// </summary>
        [JsonIgnore]
        public string Status
        {
            get
            {
                // DateTime.Today is local midnight. A StartDate of today at 15:00 is later than
                // that, so the entry reads Historical until tomorrow. An EndDate of today at 09:00
                // keeps it Active all day.
                var today = DateTime.Today;
                return StartDate <= today && (!EndDate.HasValue || EndDate.Value >= today)
                   ? "Active"
                   : "Historical";
            }
        }
    }

    /// <summary>
    /// The outcome of submitting a medication with one assessment.
    /// </summary>
    public class MedicationSubmissionInfo
    {
        public DateTime AssessmentDate { get; set; }
        public int SequenceNumber { get; set; }
        public string Error { get; set; }
        public bool ToResubmit { get; set; }
    }
}
