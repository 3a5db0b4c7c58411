/*
 * Models a member's enrollment in a benefit plan. It keeps dated histories: statuses, care team,
 * payment groups, care statuses, center assignments and days, and Medicare records. It also
 * derives current values from those histories. The status dates come from StatusList by looking up
 * an exact status name. The current status, care team and payment group come from
 * GetCurrent/Current extensions over the IHasEffectiveDate entries. CareStatus puts per-type
 * fields behind conditional validation and maps its Type to a submission record type. It can be
 * cloned into a new record that carries a fresh Guid.
 */
using Garmelin.Common.Extensions;
using static Garmelin.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;

namespace Garmelin.Models
{
    public class Enrollment
    {
        /// <summary>
        /// Creates all seven collections empty so a new enrollment can be filled at once. A
        /// deserializer or caller can still set them to null, and the derived properties below use
        /// null-conditional access for that reason.
        /// </summary>
        public Enrollment()
        {
            CareStatuses = new ObservableCollection<CareStatus>();
            AssignedPaymentGroups = new ObservableCollection<AssignedPaymentGroup>();
            StatusList = new ObservableCollection<EnrollmentStatus>();
            AssignedUsers = new ObservableCollection<AssignedUser>();
            MedicareDataRecords = new List<MedicareDataRecord>();
            CenterAssignments = new List<CenterAssignment>();
            CenterDays = new List<CenterDay>();
        }

        [Required(ErrorMessage = "Benefit Plan is required.")]
        public BenefitPlanInfo BenefitPlan { get; set; }
        public ObservableCollection<EnrollmentStatus> StatusList { get; set; }
        public ObservableCollection<AssignedUser> AssignedUsers { get; set; }
        public ObservableCollection<AssignedPaymentGroup> AssignedPaymentGroups { get; set; }
        public ObservableCollection<CareStatus> CareStatuses { get; set; }
        public List<MedicareDataRecord> MedicareDataRecords { get; set; }
        public List<CenterAssignment> CenterAssignments { get; set; }
        public List<CenterDay> CenterDays { get; set; }

        public string IntakeSource { get; set; }
        public string ExternalId { get; set; }
        public string Note { get; set; }
        public MemberInfo SubscriberMember { get; set; }
        public bool TrackCareStatus { get; set; }
        public bool EnableMedicareIntegration { get; set; }
        /// <summary>
        /// Takes the first entry whose Name is exactly "Active" in list order, not the latest one.
        /// The result is null when there is no such entry or StatusList is null. The match is
        /// case-sensitive.
        /// </summary>
        public DateTime? ActiveDate => StatusList?.FirstOrDefault(sl => sl.Name == "Active")?.EffectiveDate;
        public DateTime? ClosedDate => StatusList?.FirstOrDefault(sl => sl.Name == "Closed")?.EffectiveDate;
        /// <summary>
        /// Takes the first "Intake" entry's EffectiveDate and drops its time, so 2024-03-15 14:30
        /// becomes 2024-03-15. The pattern match gives null when no Intake entry exists.
        /// </summary>
        public DateOnly? IntakeDate => StatusList?.FirstOrDefault(sl => sl.Name == "Intake")?.EffectiveDate is DateTime dt ? DateOnly.FromDateTime(dt) : null;
        /// <summary>
        /// Null when StatusList is null or GetCurrent finds no current entry.
        /// </summary>
        public string CurrentStatus => StatusList?.GetCurrent()?.Name;
        public IEnumerable<AssignedUser> CurrentCareTeam => AssignedUsers?.Current();
        public SubscriberRelationship Relationship { get; set; }
        public DateTime? NflocExpirationDate { get; set; }
        public string NflocDoor { get; set; }
        public DiagnosisCodeDescription PrimaryDiagnosis { get; set; }
        public string CurrentPaymentGroup => AssignedPaymentGroups?.GetCurrent()?.PaymentGroupName;
        public decimal? PrivatePayAmountPerMonth { get; set; }
        public bool IsNew { get; set; }


        /// <summary>
        /// Finds the start of the eligibility year, anchored on the anniversary of ActiveDate.
        /// Example with ActiveDate 2021-03-15: asOf 2024-06-01 gives 2024-03-15, and asOf
        /// 2024-02-01 gives 2023-03-15. Each extra step in yearsBack moves the start one more year
        /// back. Returns null when there is no Active status.
        /// </summary>
        public DateTime? CalculateEligibleYearStart(DateTime asOf, int yearsBack = 1)
        {
            if (!this.ActiveDate.HasValue)
                return null;

            // Puts the anniversary into asOf's year at midnight. The day is capped at that month's
            // length, so an ActiveDate of 2020-02-29 becomes 2023-02-28.
            var monthDay = new DateTime(asOf.Year, ActiveDate!.Value.Month, Math.Min(ActiveDate!.Value.Day, DateTime.DaysInMonth(asOf.Year, ActiveDate!.Value.Month)));

            // If this year's anniversary has already passed (or is on asOf), the year starts
            // there. Otherwise it starts at the previous anniversary. yearsBack then shifts the
            // start by whole years.
            monthDay = monthDay <= asOf
                ? monthDay.AddYears(yearsBack - 1)
                : monthDay.AddYears(yearsBack - 2);

            // The start never falls before enrollment began. With ActiveDate 2023-09-01 and asOf
            // 2024-06-01, the anniversary step gives 2023-09-01, and ActiveDate itself is
            // returned.
            return ActiveDate!.Value >= monthDay ? ActiveDate!.Value : monthDay;
        }

        public string CurrentCareStatusDisplay => CareStatuses.GetCurrentCareStatusDisplay(null);


    }

    /// <summary>
    /// One weekly attendance slot at a center; EndTime is optional.
    /// </summary>
    public class CenterDay
    {
        public DayOfWeek DayOfWeek { get; set; }
        public TimeSpan StartTime { get; set; }
        public TimeSpan? EndTime { get; set; }
    }

    public class MedicareDataRecord
    {
        public MedicareDataRecordTransactionType TransactionType { get; set; }
        public DateTime? EnrollmentDate { get; set; }
        public DateTime? SignatureDate { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public bool CreditableCoverage { get; set; }

        public int CumulativeNumberofUncoveredMonths { get; set; }
        public bool Eghp { get; set; }
        public DateTime? DisenrollmentDate { get; set; }
        public string DisenrollmentReason { get; set; }
        public MedicareDataRecordStatus Status { get; set; }
        public string Notes { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public DateTime? ApplicationDate { get; set; }
    }

    /// <summary>
    /// One dated care status entry. Type decides which status field applies, and RequiredIf makes
    /// only the matching field mandatory. The submission fields track how the entry was sent as an
    /// ISubmittable record.
    /// </summary>
    public class CareStatus : ISubmittable
    {
        public CareStatus()
        {
            Submissions = new List<SubmissionInfo>();
        }

        [Required]
        public CareStatusType? Type { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Notes { get; set; }

        // for Care Setting
        [DataAnnotations.RequiredIf(nameof(Type), CareStatusType.CareSetting, ErrorMessage = "Status is required.")]
        public CareSettingStatus CareSettingStatus { get; set; }

        // for Program
        [DataAnnotations.RequiredIf(nameof(Type), CareStatusType.Program, ErrorMessage = "Status is required.")]
        public ProgramStatus? ProgramStatus { get; set; }
        public MouStatus? MouStatus { get; set; }
        public TransitionDiversionStatus? TransitionDiversionStatus { get; set; }
        public bool SelfDetermination { get; set; }
        public MfpStatus? MfpStatus { get; set; }

        // for Open-Close
        [DataAnnotations.RequiredIf(nameof(Type), CareStatusType.Open, ErrorMessage = "Status is required.")]
        public OpenStatus? OpenStatus { get; set; }

        [DataAnnotations.RequiredIf(nameof(Type), CareStatusType.Close, ErrorMessage = "Status is required.")]
        public CloseStatus? CloseStatus { get; set; }

        /// <summary>
        /// This rule is chained: a reason is needed only when CloseStatus is Closed, and
        /// CloseStatus is itself needed only for the Close type.
        /// </summary>
        [DataAnnotations.RequiredIf(nameof(CloseStatus), Models.CloseStatus.Closed, ErrorMessage = "Reason is required.")]
        public CloseReason? CloseReason { get; set; }
        public SecondaryCloseReason? SecondaryCloseReason { get; set; }

        /// <summary>
        /// EffectiveDate with its time dropped.
        /// </summary>
        public DateTime RecordDate => EffectiveDate.Date;
        // end section for Open-Close

        public SubmissionStatus SubmissionStatus { get; set; }
        public List<string> CurrentErrors { get; set; }
        public SubmissionStatus? CimStatus { get; set; }
        public List<SubmissionInfo> Submissions { get; set; }

        public SubmissionRecordChangeType RecordChangeType { get; set; }

        public Guid Guid { get; set; }

        /// <summary>
        /// Maps the four CareStatusType values Program, Open, Close and CareSetting to the
        /// submission record type of the same name. A null Type or any other value returns null.
        /// For example, Type CareSetting gives SubmissionRecordType.CareSetting.
        /// </summary>
        public SubmissionRecordType? RecordType
        {
            get
            {
                if (Type is not null)
                    switch (Type ?? default)
                    {
                        case CareStatusType.Program:
                            return SubmissionRecordType.Program;
                        case CareStatusType.Open:
                            return SubmissionRecordType.Open;
                        case CareStatusType.Close:
                            return SubmissionRecordType.Close;
                        case CareStatusType.CareSetting:
                            return SubmissionRecordType.CareSetting;
                    }

                return null;
            }
        }

        /// <summary>
        /// The text form of Guid, used as the record's source identifier.
        /// </summary>
        public string SourceId => Guid.ToString();



        /// <summary>
        /// Left out of JSON, so it only has a value when set in memory after loading.
        /// </summary>
        [JsonIgnore]
        public MemberInfo? Member { get; set; }

        /// <summary>
        /// Copies the status content into a new record with a new Guid. Submission state is not
        /// copied: Submissions starts as the constructor's empty list, and the statuses, errors,
        /// change type and Member keep their defaults. The clone is therefore a separate submission
        /// record.
        /// </summary>
        public CareStatus CloneForChange()
        {
            return new CareStatus
            {
                Type = Type,
                EffectiveDate = EffectiveDate,
                EndDate = EndDate,
                Notes = Notes,
                ProgramStatus = ProgramStatus,
                MouStatus = MouStatus,
                TransitionDiversionStatus = TransitionDiversionStatus,
                SelfDetermination = SelfDetermination,
                MfpStatus = MfpStatus,
                OpenStatus = OpenStatus,
                CloseStatus = CloseStatus,
                CloseReason = CloseReason,
                CareSettingStatus = CareSettingStatus,
                SecondaryCloseReason = SecondaryCloseReason,
                Guid = System.Guid.NewGuid()
            };
        }

        /// <summary>
        /// Tells whether this entry's period touches the given range. A missing end date on either
        /// side counts as DateTime.MaxValue, meaning open-ended. Example: an entry from 2024-01-01
        /// with no end does not overlap 2023-01-01..2023-06-30, because none of the three checks
        /// hold. Reassigning endDate only changes the local copy.
        /// </summary>
        public bool Overlaps(DateTime startDate, DateTime? endDate)
        {
            var evEndDate = EndDate ?? DateTime.MaxValue;
            endDate ??= DateTime.MaxValue;

            // Three cases: this entry starts inside the range, it ends inside the range, or the
            // range starts inside this entry. Together they cover partial overlap and containment
            // either way.
            return EffectiveDate.IsBetween(startDate, endDate.Value)
                || evEndDate.IsBetween(startDate, endDate.Value)
                || startDate.IsBetween(EffectiveDate, evEndDate);
        }
    }

    /// <summary>
    /// One dated status entry. Enrollment looks up Name against "Active", "Closed" and "Intake" and
    /// uses GetCurrent for the current one.
    /// </summary>
    public class EnrollmentStatus : IHasEffectiveDate
    {
        public string Name { get; set; }
        public DateTime EffectiveDate { get; set; }
        public Garmelin.Models.EffectiveDateStatusType EffectiveDateStatus { get; set; }
    }

    public class AssignedUser : IHasEffectiveDate
    {
        public AppUserInfo User { get; set; }
        public string Role { get; set; }
        public DateTime EffectiveDate { get; set; }
        public Garmelin.Models.EffectiveDateStatusType EffectiveDateStatus { get; set; }
    }

    public class AssignedPaymentGroup : IHasEffectiveDate
    {
        public string PaymentGroupName { get; set; }
        public DateTime EffectiveDate { get; set; }
        public Garmelin.Models.EffectiveDateStatusType EffectiveDateStatus { get; set; }
    }

    /// <summary>
    /// One dated living arrangement held in Member.LivingSituations. The location is a required
    /// snapshot, and Facility is set alongside it.
    /// </summary>
    public class LivingSituation : IHasEffectiveDate
    {
        [Required]
        public LivingSituationLocationInfo LivingSituationLocation { get; set; }
        public FacilityInfo Facility { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string Note { get; set; }
        public string CreatedByUserName { get; set; }
        public string UpdatedByUserName { get; set; }
        public Garmelin.Models.EffectiveDateStatusType EffectiveDateStatus { get; set; }
    }

    public class CenterAssignment
    {
        [Required]
        public string CenterName { get; set; }
        public DateTime EffectiveDate { get; set; }
        public string Note { get; set; }
    }
}
