/*
 * Defines plain data classes for report rows, export rows and chart and count series, each made of
 * get/set properties. The Display attributes from System.ComponentModel.DataAnnotations give a
 * property a label that differs from its C# name. Only MemberEnrollment and
 * EnrollmentByMonthChartModel compute anything: MemberEnrollment builds a key and a label from its
 * plan and dates, and EnrollmentByMonthChartModel formats its month. The classes share no state.
 * The one order the code needs is that MemberEnrollment's BenefitPlan and ActiveDate are set
 * before Id or Display is read.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace Garmelin.Models.ViewModels;
/// <summary>
/// One wide client registration row. Most answers are held as nullable strings rather than bools or
/// enums, so whatever text the filler assigns passes through unchanged. The only integers are the
/// assessment, reassessment and Pers counts.
/// </summary>
public class KsmClientRegistrationModel
{
    /// <summary>
    /// A Display label replaces the property name wherever the attribute is read. Renaming a
    /// property does not change its label, and changing a label does not change the property that
    /// code binds to.
    /// </summary>
    [Display(Name = "Program")]
    public string? BenefitPlanName { get; set; }
    [Display(Name = "Record Type")]
    public string? RecordType { get; set; }
    [Display(Name = "Ss Number")]
    public string? Ssn { get; set; }
    [Display(Name = "Vendor ID")]
    public string? VendorId { get; set; }
    [Display(Name = "Region")]
    public string? Region { get; set; }
    [Display(Name = "Intake Date")]
    public DateTime? IntakeDate { get; set; }
    /// <summary>
    /// The null-forgiving default only silences the compiler. LastName starts as null, so every
    /// code path that builds this row must assign it.
    /// </summary>
    [Display(Name = "Last Name")]
    public string LastName { get; set; } = null!;
    [Display(Name = "First Name")]
    public string? FirstName { get; set; }
    [Display(Name = "Middle Initial")]
    public string? MiddleInitial { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    [Display(Name = "Zip Code")]
    public string? ZipCode { get; set; }
    public string? County { get; set; }
    public string? Township { get; set; }
    public string? Phone { get; set; }
    [Display(Name = "Date Of Birth")]
    public DateTime? DateOfBirth { get; set; }
    public string? Gender { get; set; }
    [Display(Name = "Lives Alone")]
    public string? LivesAlone { get; set; }
    [Display(Name = "Income Status")]
    public string? IncomeStatus { get; set; }
    [Display(Name = "Below Poverty")]
    public string? BelowPoverty { get; set; }
    public string? Race { get; set; }
    [Display(Name = "Multi Racial")]
    public string? MultiRacial { get; set; }
    [Display(Name = "Mr White")]
    public string? MrWhite { get; set; }
    [Display(Name = "Mr Black")]
    public string? MrBlack { get; set; }
    [Display(Name = "Mr Asian")]
    public string? MrAsian { get; set; }
    [Display(Name = "Mr Am Ind")]
    public string? MrAmInd { get; set; }
    public string? Hispanic { get; set; }
    [Display(Name = "High Nutritional Risk")]
    public string? HighNutritionalRisk { get; set; }
    public string? Arthritis { get; set; }
    public string? Cancer { get; set; }
    public string? Diabetes { get; set; }
    [Display(Name = "Heart Disease")]
    public string? HeartDisease { get; set; }
    public string? Hypertension { get; set; }
    public string? Bathing { get; set; }
    public string? Bed { get; set; }
    public string? Bladder { get; set; }
    public string? Bowel { get; set; }
    public string? Dressing { get; set; }
    [Display(Name = "Eating/Feeding")]
    public string? EatingFeeding { get; set; }
    [Display(Name = "Mobility Level")]
    public string? MobilityLevel { get; set; }
    [Display(Name = "Stair Climbing")]
    public string? StairClimbing { get; set; }
    public string? Toileting { get; set; }
    public string? Transferring { get; set; }
    public string? Walking { get; set; }
    public string? Wheeling { get; set; }
    public string? Cooking { get; set; }
    public string? Laundry { get; set; }
    public string? Finances { get; set; }
    [Display(Name = "Heating Hm")]
    public string? HeatingHm { get; set; }
    [Display(Name = "Heavy Cleaning")]
    public string? HeavyCleaning { get; set; }
    [Display(Name = "Keep Appt")]
    public string? KeepAppt { get; set; }
    [Display(Name = "Light Cleaning")]
    public string? LightCleaning { get; set; }
    [Display(Name = "Reheat Meals")]
    public string? ReheatMeals { get; set; }
    public string? Shopping { get; set; }
    public string? Medication { get; set; }
    [Display(Name = "Using Phone")]
    public string? UsingPhone { get; set; }
    [Display(Name = "Using Private Transportation")]
    public string? UsingPrivateTransportation { get; set; }
    [Display(Name = "Using Public Transportation")]
    public string? UsingPublicTransportation { get; set; }
    [Display(Name = "Adult Day Care")]
    public string? AdultDayCare { get; set; }
    /// <summary>
    /// These counts are non-nullable ints. A row built without setting them reads 0, which cannot
    /// be told apart from a real count of zero.
    /// </summary>
    [Display(Name = "Assessment Cm")]
    public int AssessmentCmCount { get; set; }
    [Display(Name = "Assessment Hs")]
    public int AssessmentHsCount { get; set; }
    [Display(Name = "Assisted Living")]
    public string? AssistedLiving { get; set; }
    [Display(Name = "Bathing Assistance")]
    public string? BathingAssistance { get; set; }
    [Display(Name = "Cong Meals")]
    public string? CongMeals { get; set; }
    public string? Counseling { get; set; }
    [Display(Name = "Dental Exam")]
    public string? DentalExam { get; set; }
    public string? Dentures { get; set; }
    [Display(Name = "Emergency Need")]
    public string? EmergencyNeed { get; set; }
    [Display(Name = "English Sec Lang")]
    public string? EnglishSecondLanguage { get; set; }
    [Display(Name = "Equipment Purchase")]
    public string? EquipmentPurchase { get; set; }
    [Display(Name = "Fair Housing Services")]
    public string? FairHousingServices { get; set; }
    [Display(Name = "Follow Up")]
    public string? FollowUp { get; set; }
    [Display(Name = "Follow Up Diagnostic")]
    public string? FollowUpDiagnostic { get; set; }
    [Display(Name = "Forclosure Intervention Counseling")]
    public string? ForeclosureInterventionCounseling { get; set; }
    [Display(Name = "Friendly Visitor")]
    public string? FriendlyVisitor { get; set; }
    public string? Guardianship { get; set; }
    [Display(Name = "Health Education")]
    public string? HealthEducation { get; set; }
    [Display(Name = "Health Education Community")]
    public string? HealthEducationCommunity { get; set; }
    [Display(Name = "Hearing Aid Assist")]
    public string? HearingAidAssist { get; set; }
    [Display(Name = "Hearing Services Group")]
    public string? HearingServicesGroup { get; set; }
    [Display(Name = "Hearing Services Individual")]
    public string? HearingServicesIndividual { get; set; }
    [Display(Name = "Home Chore")]
    public string? HomeChore { get; set; }
    [Display(Name = "Home Financial Services")]
    public string? HomeFinancialServices { get; set; }
    [Display(Name = "Home Modifications Assmt")]
    public string? HomeModificationsAssmt { get; set; }
    [Display(Name = "Home Repair Air Conditioner")]
    public string? HomeRepairAirConditioner { get; set; }
    [Display(Name = "Home Repair Major")]
    public string? HomeRepairMajor { get; set; }
    [Display(Name = "Home Repair Minor")]
    public string? HomeRepairMinor { get; set; }
    [Display(Name = "Ir Telephone")]
    public string? IrTelephone { get; set; }
    [Display(Name = "Independent Living")]
    public string? IndependentLiving { get; set; }
    /// <summary>
    /// The property name is shorter than its label. Code that looks the column up by property name
    /// must use Independent, not the label text.
    /// </summary>
    [Display(Name = "Independent Living Individual Coaching")]
    public string? Independent { get; set; }
    [Display(Name = "Legal Services")]
    public string? LegalServices { get; set; }
    [Display(Name = "Ltc Ombud")]
    public string? LtcOmbud { get; set; }
    [Display(Name = "Med Management")]
    public string? MedManagement { get; set; }
    [Display(Name = "Monthly Monitoring")]
    public string? MonthlyMonitoring { get; set; }
    [Display(Name = "Outreach Assistance")]
    public string? OutreachAssistance { get; set; }
    /// <summary>
    /// Like the assessment counts, this is an int that defaults to 0 rather than a string flag.
    /// </summary>
    [Display(Name = "Pers")]
    public int PersCount { get; set; }
    [Display(Name = "Predatory Lending Prevention")]
    public string? PredatoryLendingPrevention { get; set; }
    [Display(Name = "Reassessment Cm")]
    public int ReassessmentCmCount { get; set; }
    [Display(Name = "Reassessment Hs")]
    public int ReassessmentHsCount { get; set; }
    [Display(Name = "Senior Companions")]
    public string? SeniorCompanions { get; set; }
    [Display(Name = "Senior Pantry")]
    public string? SeniorPantry { get; set; }
    [Display(Name = "Senior Project Fresh")]
    public string? SeniorProjectFresh { get; set; }
    [Display(Name = "Stepping Stones")]
    public string? SteppingStones { get; set; }
    [Display(Name = "Transportation Assisted")]
    public string? TransportationAssisted { get; set; }
    [Display(Name = "Transportation Public")]
    public string? TransportationPublic { get; set; }
    public string? Vision { get; set; }
    [Display(Name = "Vision Rehabilitation")]
    public string? VisionRehabilitation { get; set; }
    public string? Weatherization { get; set; }
    public string? Ppc { get; set; }
    [Display(Name = "Phone Reassurance")]
    public string? PhoneReassurance { get; set; }
    /// <summary>
    /// The Cg properties form a second person block within the same row. CgDob is a string, unlike
    /// DateOfBirth, so it is carried without date parsing or date formatting.
    /// </summary>
    [Display(Name = "Cg Lastname")]
    public string? CgLastname { get; set; }
    [Display(Name = "Cg Firstname")]
    public string? CgFirstname { get; set; }
    [Display(Name = "Cg Ss Number")]
    public string? CgSsNumber { get; set; }
    [Display(Name = "Cg Dob")]
    public string? CgDob { get; set; }
    [Display(Name = "Cg County")]
    public string? CgCounty { get; set; }
    [Display(Name = "Cg Address")]
    public string? CgAddress { get; set; }
    [Display(Name = "Cg City")]
    public string? CgCity { get; set; }
    [Display(Name = "Cg State")]
    public string? CgState { get; set; }
    [Display(Name = "Cg Zip")]
    public string? CgZip { get; set; }
    [Display(Name = "Cg Phone")]
    public string? CgPhone { get; set; }
    [Display(Name = "Cg Race")]
    public string? CgRace { get; set; }
    [Display(Name = "Cg Gender")]
    public string? CgGender { get; set; }
    [Display(Name = "Cg Hispanic")]
    public string? CgHispanic { get; set; }
    [Display(Name = "Cg Multi Racial")]
    public string? CgMultiRacial { get; set; }
    /// <summary>
    /// The label and the property name are spelled differently here. Lookups by name must use
    /// CgLivesAlione exactly as declared.
    /// </summary>
    [Display(Name = "Cg Lives Alone")]
    public string? CgLivesAlione { get; set; }
    [Display(Name = "Cg Poverty")]
    public string? CgPoverty { get; set; }
    [Display(Name = "Cg Adl")]
    public string? CgAdl { get; set; }
    [Display(Name = "Cg Cognitive Impair")]
    public string? CgCognitiveImpair { get; set; }
    [Display(Name = "Cg Referral Src")]
    public string? CgReferralSrc { get; set; }
    [Display(Name = "Cg Relationship Spouse")]
    public string? CgRelationshipSpouse { get; set; }
    [Display(Name = "Cg Relation Dtr")]
    public string? CgRelationDtr { get; set; }
    [Display(Name = "Cg Relation Son")]
    public string? CgRelationSon { get; set; }
    [Display(Name = "Cg Relation Dtr Law")]
    public string? CgRelationDtrLaw { get; set; }
    [Display(Name = "Cg Relation Son Law")]
    public string? CgRelationSonLaw { get; set; }
    [Display(Name = "Cg Relation Parent")]
    public string? CgRelationParent { get; set; }
    /// <summary>
    /// The label reads Gr Parent while the property is CgRelationCrParent, so label text and
    /// property name cannot be derived from each other.
    /// </summary>
    [Display(Name = "Cg Relation Gr Parent")]
    public string? CgRelationCrParent { get; set; }
    [Display(Name = "Cg Relation Oth Rel")]
    public string? CgRelationOthRel { get; set; }
    [Display(Name = "Cg Relation Non Relative")]
    public string? CgRelationNonRelative { get; set; }
    [Display(Name = "Care Giving Duration")]
    public string? CareGivingDuration { get; set; }
    [Display(Name = "Care Rec Travel Time")]
    public string? CareRecTravelTime { get; set; }
    [Display(Name = "Cg Freqof Care")]
    public string? CgFreqofCare { get; set; }
    [Display(Name = "Cg Hand On Care Freq Time")]
    public string? CgHandOnCareFreqTime { get; set; }
    [Display(Name = "Cg Hand On Care Freq Per")]
    public string? CgHandOnCareFreqPer { get; set; }
    [Display(Name = "Cg Employ Status")]
    public string? CgEmployStatus { get; set; }
    [Display(Name = "Cg Health")]
    public string? CgHealth { get; set; }
    [Display(Name = "Cg Oth Family")]
    public string? CgOthFamily { get; set; }
    [Display(Name = "Cg Number Of Recipients")]
    public string? CgNumberOfRecipients { get; set; }
    [Display(Name = "Cg Prim Care Recipients")]
    public string? CgPrimCareRecipients { get; set; }
    [Display(Name = "Cg Number Dependent Und19")]
    public string? CgNumberDependentUnd19 { get; set; }
    [Display(Name = "Cg Number Dependent Ovr19")]
    public string? CgNumberDependentOvr19 { get; set; }
    [Display(Name = "Cg Number Dependent Ovr59")]
    public string? CgNumberDependentOvr59 { get; set; }
    [Display(Name = "Monthly Servies")]
    public string? MonthlyServices { get; set; }
    public string? Veteran { get; set; }
}
/// <summary>
/// One row per member. Enrollments, diagnosis codes and descriptions are each a single string
/// rather than a collection, so any several values must be combined into one text before
/// assignment.
/// </summary>
public class DiagnosisPerMemberExportModel
{
    [Display(Name = "MemberId")]
    public string ExternalMemberId { get; set; } = null!;
    public string MemberStatus { get; set; } = null!;
    public string LastName { get; set; } = null!;
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public DateTime? BirthDate { get; set; }
    public string? Ssn { get; set; }
    public string? StateId { get; set; }
    /// <summary>
    /// Enrollments and CurrentEnrollments are separate fields, and either may be null independently
    /// of the other.
    /// </summary>
    public string? Enrollments { get; set; }
    public string? DiagnosisCodes { get; set; }
    public string? DiagnosisDescriptions { get; set; }
    public string? CurrentEnrollments { get; set; }
}
/// <summary>
/// A member row that places the stored payment group next to a computed one and the member's age.
/// </summary>
public class WrongPaymentGroupExportModel
{
    [Display(Name = "MemberId")]
    public string ExternalMemberId { get; set; } = null!;
    public string LastName { get; set; } = null!;
    public string? FirstName { get; set; }
    public string? MiddleName { get; set; }
    public DateTime? BirthDate { get; set; }
    /// <summary>
    /// CurrentPaymentGroup is required through the null-forgiving default, while
    /// CalculatedPaymentGroupCode may stay null. A row can therefore show a current group with no
    /// calculated code.
    /// </summary>
    public string CurrentPaymentGroup { get; set; } = null!;
    /// <summary>
    /// Age is a non-nullable int even though BirthDate is nullable. A row built without an age
    /// reads 0 rather than missing.
    /// </summary>
    public int Age { get; set; }
    public string? CalculatedPaymentGroupCode { get; set; }
    public bool SSP { get; set; }
    public string? CareTeam { get; set; }
}
/// <summary>
/// One row per member and diagnosis code. A member with three codes yields three rows that repeat
/// the member fields.
/// </summary>
public class DiagnosisExportModel
{
    [Display(Name = "MemberId")]
    public string ExternalMemberId { get; set; } = null!;
    public string LastName { get; set; } = null!;
    public string? FirstName { get; set; }
    [Display(Name = "Code")]
    public string DiagnosisCode { get; set; } = null!;
    [Display(Name = "Description")]
    public string DiagnosisDescription { get; set; } = null!;
    public string? CurrentEnrollments { get; set; }
    /// <summary>
    /// Defaults to false, so a row is treated as in the library unless the builder sets this flag.
    /// </summary>
    public bool NotInLibrary { get; set; }
}
/// <summary>
/// A member contact row in which phones, roles and addresses are each flattened into one string.
/// </summary>
public class MemberContactExportModel
{
    [Display(Name = "Member")]
    public string? MemberName { get; set; }
    public string? ContactName { get; set; }
    public string? CompanyName { get; set; }
    public string? Relationship { get; set; }
    public bool Active { get; set; }
    /// <summary>
    /// The explicit false equals the bool default, just as Active, which has no initializer, also
    /// starts false.
    /// </summary>
    public bool DoNotShowOnBackupPlan { get; set; } = false;
    public string? Email { get; set; }
    public bool HipaaConsent { get; set; } = false;
    public string? NPI { get; set; }
    public string? Roles { get; set; }
    [Display(Name = "Phones")]
    public string? PhoneNumbers { get; set; }
    public string? Address { get; set; }
    public string? MailingAddress { get; set; }
    public string? Notes { get; set; }
}
/// <summary>
/// One row per address change. AddressType is required, while all address parts may be null.
/// </summary>
public class MemberAddressChangesExportModel
{
    [Display(Name = "Member")]
    public string? MemberName { get; set; }
    public string AddressType { get; set; } = null!;
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? County { get; set; }
    /// <summary>
    /// EffectiveDate is a non-nullable DateTime, so an unset value is DateTime.MinValue rather than
    /// null.
    /// </summary>
    public DateTime EffectiveDate { get; set; }
}
/// <summary>
/// A member row for this enrollment report, mixing demographics, enrollment dates, case managers
/// and utilization counts.
/// </summary>
public class EnrollmentComplexCmModel
{
    [Display(Name = "MemberId")]
    public string ExternalMemberId { get; set; } = null!;
    public string LastName { get; set; } = null!;
    public string? FirstName { get; set; }
    public DateTime? BirthDate { get; set; }
    /// <summary>
    /// Age is nullable here, unlike the int Age in WrongPaymentGroupExportModel, so a missing age
    /// stays null instead of 0.
    /// </summary>
    public int? Age { get; set; }
    public string? Language { get; set; }
    public string? Language2 { get; set; }
    public Gender? Gender { get; set; }
    public string? Address1 { get; set; }
    public string? Address2 { get; set; }
    public string? City { get; set; }
    public string? State { get; set; }
    public string? Zip { get; set; }
    public string? County { get; set; }
    /// <summary>
    /// The intake date is a DateOnly, while start and end are DateTime values. Comparing or
    /// formatting them together needs a conversion between the two types.
    /// </summary>
    public DateOnly? EnrollmentIntakeDate { get; set; }
    public DateTime? EnrollmentStartDate { get; set; }
    public DateTime? EnrollmentEndDate { get; set; }
    public string? PrimaryCaseManager { get; set; }
    public string? SecondaryCaseManager { get; set; }
    public string? PaymentGroup { get; set; }
    public string? Pcp { get; set; }
    public int Hospitalizations { get; set; }
    public int NursingHomeVisits { get; set; }
    public string? Diagnosis { get; set; }
    public int DiseaseCount { get; set; }
    public int MedicationCount { get; set; }
}
/// <summary>
/// Pairs a benefit plan with its active and closed dates and derives a key and a display label from
/// them.
/// </summary>
public class MemberEnrollment
{
    /// <summary>
    /// The key is the plan Id, a hyphen and the active date as eight digits (four-digit year,
    /// two-digit month, two-digit day) with no separators. If ActiveDate is null, .Value throws
    /// InvalidOperationException, since the null-forgiving operator only quiets the compiler.
    /// </summary>
    public string Id => $"{BenefitPlan.Id}-{ActiveDate!.Value:yyyyMMdd}";
    public string Display
    {
        // An open enrollment, with no ClosedDate, shows only its start date. A closed one shows
        // the start date and the end date joined by " - ".
        get
        {
            // In M/d/yyyy the month and day take no leading zeros, and the / is replaced by the
            // current culture's date separator. Like Id, this throws if ActiveDate is null, and it
            // also fails if BenefitPlan was never set.
            return !ClosedDate.HasValue
                ? $"{BenefitPlan.Name} ({ActiveDate!.Value:M/d/yyyy})"
                : $"{BenefitPlan.Name} ({ActiveDate!.Value:M/d/yyyy} - {ClosedDate.Value:M/d/yyyy})";
        }
    }
    /// <summary>
    /// BenefitPlan starts as null through the null-forgiving default, so it must be assigned before
    /// Id or Display is read.
    /// </summary>
    public BenefitPlanInfo BenefitPlan { get; set; } = null!;
    public DateTime? ActiveDate { get; set; }
    public DateTime? ClosedDate { get; set; }
}
/// <summary>
/// One point of a monthly enrollment chart, holding intake, active and closed counts for a month
/// and an optional program.
/// </summary>
public class EnrollmentByMonthChartModel
{
    public int IntakeCount { get; set; }
    public int ActiveCount { get; set; }
    public int ClosedCount { get; set; }
    /// <summary>
    /// Only the month and year of this value appear in MonthName, so any day within a month gives
    /// the same label.
    /// </summary>
    public DateTime Month { get; set; }
    /// <summary>
    /// "MMM yy" gives the current culture's abbreviated month name and a two-digit year. Two months
    /// twelve months apart differ only in the year digits.
    /// </summary>
    public string MonthName => Month.ToString("MMM yy");
    public string? ProgramName { get; set; }
}
/// <summary>
/// A count grouped by close reason and period.
/// </summary>
public class CloseReasonCountModel
{
    public int Count { get; set; }
    /// <summary>
    /// CloseReason is nullable, so one group can count records that have no reason.
    /// </summary>
    public CloseReason? CloseReason { get; set; }
    /// <summary>
    /// YearMonth is a free-form string kept beside EffectiveDate. Nothing here keeps the two
    /// consistent.
    /// </summary>
    public string? YearMonth { get; set; }
    public DateTime EffectiveDate { get; set; }
}
/// <summary>
/// A count grouped by care setting status and date. Unlike CloseReasonCountModel, the status here
/// is non-nullable.
/// </summary>
public class CareStatusCountModel
{
    public int Count { get; set; }
    public DateTime EffectiveDate { get; set; }
    public CareSettingStatus CareSettingStatus { get; set; }
}
/// <summary>
/// A count per county. A null County can stand for a group with no county value.
/// </summary>
public class CountyCountModel
{
    public int Count { get; set; }
    public string? County { get; set; }
}
/// <summary>
/// A count per care setting name, held as a nullable string rather than the CareSettingStatus type
/// used above.
/// </summary>
public class CareSettingCountModel
{
    public int Count { get; set; }
    public string? CareSetting { get; set; }
}
