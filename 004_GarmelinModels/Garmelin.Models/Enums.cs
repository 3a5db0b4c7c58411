/*
 * Named values start at 1 wherever numbers are given, so 0 is the unnamed default of a new field;
 * AccessLevel.None is the exception. Display names give spaced labels, and enums with no members
 * only ever hold 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

// Enums the models, services and components name. Names spelt differently by callers for one thing are aliases.

public enum AccessLevel
{
    /// <summary>
    /// Zero is the value of an unset AccessLevel field.
    /// </summary>
    None = 0,
    Read = 1, View = Read, ReadOnly = Read,
    /// <summary>
    /// Aliases share one number, so they compare equal, but converting 2 to text may return any one
    /// of its names. The lowercase write lets a case-sensitive parse of "write" succeed.
    /// </summary>
    Write = 2, ReadWrite = Write, Edit = Write, Update = Write, WriteAccess = Write, write = Write,
    Add = 3, Create = Add,
    Delete = 4,
    Admin = 5, Full = Admin,
    /// <summary>
    /// The levels are distinct, rising numbers, so renumbering changes what stored or compared
    /// values mean.
    /// </summary>
    Override = 6
}

public enum Gender { Male = 1, Female = 2 }

public enum MaritalStatus { Single = 1, Married = 2, Divorced = 3, Widowed = 4 }

public enum EffectiveDateStatusType { Historical = 1, Current = 2, Future = 3 }

public enum ClaimType { Professional = 1, Institutional = 2, Dental = 3, Consolidated = 4 }

/// <summary>
/// Pended is the same value as Pend, and DeniedClosed (4) is a different value from Closed (7).
/// </summary>
public enum ClaimStatus { Pend = 1, Pended = Pend, Approved = 2, Paid = 3, [Display(Name = "Denied/Closed")] DeniedClosed = 4, Voided = 5, [Display(Name = "Payment Adjustment")] PaymentAdjustment = 6, Closed = 7 }

public enum ClaimServiceStatus { Unprocessed = 1, Pended = 2, Approved = 3, Denied = 4, Adjudicated = 5 }

/// <summary>
/// With no members, only 0 exists, and it prints as "0".
/// </summary>
public enum ClaimPaymentStatus { }

public enum ClaimSource { Manual = 1, File = 2, [Display(Name = "Provider Invoice")] ProviderInvoice = 3, EDI = 4 }

public enum ClaimBatchStatus { }

public enum ClaimServiceUnitType { }

public enum AdmissionType { }

public enum AssignedFeeScheduleType { }

public enum AuthorizationType
{
    /// <summary>
    /// Category, Group and Standard all equal 1, and its label is "Category".
    /// </summary>
    [Display(Name = "Category")] Authorization = 1, Category = Authorization, Group = Authorization, Standard = Authorization,
    [Display(Name = "Service")] ServiceAuthorization = 2, Service = ServiceAuthorization
}

public enum AuthorizationStatus { Pending = 1, Open = 2 }

/// <summary>
/// With EnumExtensions.GetDisplayName(value, 3), Day gives "Days", while TwoWeeks stays "Two Weeks"
/// because the name already ends in s.
/// </summary>
public enum FrequencyInterval { Day = 1, Week = 2, [Display(Name = "Two Weeks")] TwoWeeks = 3, Month = 4, Year = 5, Visit = 6, Auth = 7 }

public enum FrequencyChangeType { Change = 1, [Display(Name = "On Hold")] OnHold = 2, Stopped = 3 }

public enum FrequencyStatus { Pending = 1, Approved = 2, Denied = 3, Annual = 4 }

public enum AuthLength { }

public enum Interval { }

public enum Edi837SubmissionStatus
{
    Pending = 1, Ready = 2, Generated = 3, Submitted = 4, Accepted = 5, Rejected = 6, Complete = 7, Excluded = 8,
    /// <summary>
    /// ToSubmit and ToResubmit follow the numbered flow at 10 and 11, with spaced labels.
    /// </summary>
    Resubmitted = 9, [Display(Name = "To Submit")] ToSubmit = 10, [Display(Name = "To Resubmit")] ToResubmit = 11
}

public enum Edi837SubmissionResponseType { }

/// <summary>
/// Rejected is the only named value.
/// </summary>
public enum Edi837SubmissionResponseStatus { Rejected = 1 }

public enum Edi837SubmissionErrorSeverity { }

public enum EncounterSubmissionBatchType { }

public enum EncounterExclusionReason { }

public enum EdiSubmissionType { }

public enum CommunicationType { }

public enum FileImportType { }

public enum ExportFormat { }

public enum CredentialStatus { }

public enum DtrrStatus { }

public enum DueDateUnitType { }

public enum DueDateCalcFromType { }

public enum CareStatusType
{
    Enrollment = 1, [Display(Name = "Enrollment Tracking")] EnrollmentTracking = 2, Program = 3, Open = 4,
    [Display(Name = "Open Program")] OpenProgram = 5, Close = 6, [Display(Name = "Care Setting")] CareSetting = 7
}

public enum CareSettingStatus { [Display(Name = "Nursing Home")] NursingHome = 1 }

public enum CloseStatus { Closed = 1, Duplicate = 2, [Display(Name = "Received In Error")] ReceivedInError = 3, Transferred = 4 }

public enum CloseReason { Deceased = 1, [Display(Name = "Moved Out Of Area")] MovedOutOfArea = 2, Voluntary = 3, Other = 4 }

public enum MfpStatus { }

public enum MedicareDataRecordTransactionType { [Display(Name = "Model Plan Enrollment")] ModelPlanEnrollment = 1, [Display(Name = "Model Plan Disenrollment")] ModelPlanDisenrollment = 2 }

public enum MedicareDataRecordStatus { Pending = 1, Accepted = 2, [Display(Name = "RPC Required")] RpcRequired = 3, [Display(Name = "RPC Submitted")] RpcSubmitted = 4 }

/// <summary>
/// The labels keep unit casing, "mg" and "mL", which the member names cannot.
/// </summary>
public enum DoseUnit { [Display(Name = "mg")] Mg = 1, [Display(Name = "mL")] Ml = 2, Tablet = 3, Capsule = 4, Unit = 5 }

public enum MedicationRoute { Oral = 1, Topical = 2, Injection = 3, Inhaled = 4 }

public enum MedicationFrequency { [Display(Name = "Once Daily")] OnceDaily = 1, [Display(Name = "Twice Daily")] TwiceDaily = 2, [Display(Name = "Three Times Daily")] ThreeTimesDaily = 3, [Display(Name = "As Needed")] AsNeeded = 4 }

public enum DiagnosisStatus { Present = 1 }

public enum ContactRelationship { Professional = 1 }

public enum DocTypeCategory { Member = 1, Provider = 2, [Display(Name = "Billing Provider")] BillingProvider = 3, [Display(Name = "State Requirement")] StateRequirement = 4 }

public enum DocumentSignatureType { Member = 1, User = 2 }

public enum CarePlanGoalType { }

/// <summary>
/// High is 1 and Low is 3, so sorting by the number puts High first.
/// </summary>
public enum CarePlanGoalPriority { High = 1, Medium = 2, Low = 3 }

public enum CarePlanGoalStateOfChange { }

public enum CarePlanGoalCloseReason { [Display(Name = "Goal Met/Achieved")] GoalMetAchieved = 1 }

public enum CarePlanGoalReviewStatus { }

/// <summary>
/// Goal and Intervention are numbered 1 and 2.
/// </summary>
public enum CarePlanItemType { Goal = 1, Intervention = 2 }

public enum InformalSupportsCommunicationPlan { }
