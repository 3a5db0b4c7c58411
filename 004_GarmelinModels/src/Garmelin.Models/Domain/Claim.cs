/*
 * Holds one claim as a mutable model: member, subscriber and billing-provider details, claim-level
 * dates, status, payment, void and export data, plus nested types for service lines, diagnoses,
 * institutional fields and notes. The constructor creates the diagnosis, service and EOP code
 * collections, then subscribes to changes on Services so that FromDate and ToDate follow the
 * earliest and latest service dates. ReceivedDate is the only property with logic in its setter.
 * The nested types are property holders; their constructors create list properties so that new
 * instances start with empty lists rather than null.
 */
using Garmelin.Models.DataAnnotations;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Garmelin.Models;

/// <summary>
/// The base class BaseEntity is not shown here, so any identity or audit fields come from there and
/// are not declared in this class.
/// </summary>
public class Claim : BaseEntity {
    /// <summary>
    /// Backing field for ReceivedDate, written only by that property's setter, so it holds the
    /// adjusted value and never the raw one. Until the setter runs it is default(DateTime).
    /// </summary>
    private DateTime _receivedDate;

    /// <summary>
    /// Nothing in this class keeps these info objects in step with the flat Member*, Subscriber*
    /// and BillingProvider* properties below; each is read and written on its own.
    /// </summary>
    public MemberInfo Member { get; set; }
    public MemberInfo Subscriber { get; set; }
    public BillingProviderInfo BillingProvider { get; set; }
    public ServiceLocation ServiceLocation { get; set; }
    public AuthorizationInfo Authorization { get; set; }

    public string MemberFirstName { get; set; }
    public string MemberLastName { get; set; }
    public string MemberMiddleInitial { get; set; }
    public DateTime? MemberBirthDate { get; set; }
    public Gender? MemberGender { get; set; }
    public Address MemberAddress { get; set; }
    public string MemberPhone { get; set; }
    public string MedicaidId { get; set; }
    public string MedicareId { get; set; }
    public string ExternalMemberId { get; set; }
    public string ParticipantId { get; set; }

    public string SubscriberLastName { get; set; }
    public string SubscriberFirstName { get; set; }
    public string SubscriberMiddleInitial { get; set; }
    public DateTime? SubscriberBirthDate { get; set; }
    public Gender? SubscriberGender { get; set; }
    public Address SubscriberAddress { get; set; }
    public string SubscriberPhone { get; set; }
    public string SubscriberIdentifier { get; set; }

    public string BillingProviderName { get; set; }
    public string BillingProviderIdentifier { get; set; }
    public SimpleAddress BillingProviderAddress { get; set; }
    public string BillingProviderPhone { get; set; }
    public string FederalTaxId { get; set; }
    public string ProviderCcn { get; set; }
    public string BillingProviderExternalId { get; set; }

    public string MedicalRecordNumber { get; set; }
    public string PriorAuthorizationNumber { get; set; }

    /// <summary>
    /// Created inline, so a new Claim has an empty list. The setter still accepts null.
    /// </summary>
    public List<ClaimNote> Notes { get; set; } = new();

    public ObservableCollection<ClaimDiagnosis> Diagnoses { get; set; }

    /// <summary>
    /// The date-tracking handler in the constructor is attached to the collection created there. A
    /// collection assigned through this setter has no handler, so adding to it leaves FromDate and
    /// ToDate unchanged. The handler reads this property when it fires, not the collection it was
    /// attached to.
    /// </summary>
    public ObservableCollection<ClaimService> Services { get; set; }

    public RelationshipToInsured PatientRelationshipToInsured { get; set; }

    /// <summary>
    /// Every assignment passes through the AdjustDateToCurrentUtcTime extension, so the getter
    /// returns that method's result rather than the value the caller supplied.
    /// </summary>
    public DateTime ReceivedDate {
        get => _receivedDate;
        set => _receivedDate = value.AdjustDateToCurrentUtcTime();
    }

    public DateTime? CleanDate { get; set; }

    /// <summary>
    /// Overwritten each time Services changes and is non-empty, so an explicit assignment lasts
    /// only until the next add, remove or replace on the collection.
    /// </summary>
    public DateTime? FromDate { get; set; }

    /// <summary>
    /// Set together with FromDate by the Services handler as the latest ToDate among the service
    /// lines. It is not clamped against FromDate.
    /// </summary>
    public DateTime? ToDate { get; set; }

    public ClaimStatus Status { get; set; }

    public string AdjudicationBatch { get; set; }
    public string PaymentBatch { get; set; }

    public decimal? AmountPaid { get; set; }

    public List<string> EopMessageCodes { get; set; }

    public DateTime? PaymentDate { get; set; }
    public string PaymentReference { get; set; }
    public ClaimPaymentStatus? PaymentStatus { get; set; }

    public VoidInfo VoidInfo { get; set; }

    public ClaimSource Source { get; set; }
    public string SourceFileName { get; set; }

    public string ProviderInvoiceId { get; set; }
    public string Note { get; set; }
    public string PayerName { get; set; }
    public string PayerPlanId { get; set; }
    public string SubscriberPolicyNumber { get; set; }
    public string SubscriberGroupName { get; set; }
    public string ReleaseOfInfoCode { get; set; }
    public string BenefitAssignmentIndicator { get; set; }

    public DateTime? VisibilediEncounterExtractDate { get; set; }

    public DateTime? VisibilediEncounterVoidExtractDate { get; set; }

    public string EncounterSubmissionId { get; set; }
    public string BillingProviderSpecialty { get; set; }
    public string BillingProviderTaxonomy { get; set; }

    public DateTime? HospitalizationStartDate { get; set; }
    public DateTime? HospitalizationEndDate { get; set; }

    public int? ExternalId { get; set; } //this will be the claim file number from the original file import

    public string ExternalClaimNumber { get; set; }
    public char? AcceptAssignment { get; set; }
    public ClaimType? ClaimType { get; set; }
    public string ReferringProviderId { get; set; }
    public string ReferringProviderFirstName { get; set; }
    public string ReferringProviderLastName { get; set; }
    public string ReferringProviderMiddleName { get; set; }
    public string ReferringProviderNpi { get; set; }
    public bool? RelatedToEmployment { get; set; }
    public bool? RelatedToAuto { get; set; }
    public bool? RelatedToOther { get; set; }
    public DateTime? SimilarIllnessDate { get; set; }
    public DateTime? DisabledDateStart { get; set; }
    public DateTime? DisabledDateEnd { get; set; }
    public SimpleAddress AmbulancePickupAddress { get; set; }
    public SimpleAddress AmbulanceDropoffAddress { get; set; }
    public string PatientControlNumber { get; set; }
    public string CliaNumber { get; set; }
    public string ServiceFacilityName { get; set; }
    public string ServiceFacilityNpi { get; set; }

    public string ExternalPricingDrgCode { get; set; }
    public string ExternalPricingInfo { get; set; }

    public bool NeedsReview { get; set; }

    /// <summary>
    /// The Claim constructor does not create this, so it is null on a new claim until a caller
    /// assigns one.
    /// </summary>
    public ClaimInstitutionalFields InstitutionalFields { get; set; }

    /// <summary>
    /// The collections are created before the handler is attached, because the handler subscribes
    /// to the new Services instance and reads from it.
    /// </summary>
    public Claim() {
        Diagnoses = new ObservableCollection<ClaimDiagnosis>();
        Services = new ObservableCollection<ClaimService>();
        EopMessageCodes = new List<string>();
        // Fires on any add, remove, replace, move or reset of the collection, but not when a
        // property of a ClaimService already in it changes. Editing a line's FromDate in place
        // therefore does not refresh the claim dates.
        Services.CollectionChanged += (_, _) => {
            // If the collection is emptied, the method returns early. FromDate and ToDate keep
            // their last values instead of being cleared, and Min on an empty sequence would
            // throw.
            if (Services.Count == 0) return;
            // Example: lines running from day 3 to day 5 and from day 1 to day 2 give FromDate day
            // 1 and ToDate day 5. A line whose dates were never set contributes default(DateTime)
            // and wins the Min.
            FromDate = Services.Min(s => s.FromDate);
            ToDate = Services.Max(s => s.ToDate);
        };
    }

    /// <summary>
    /// The constructor creates every list property, so the code and diagnosis lists start empty.
    /// Single-value fields such as PrincipalDiagnosis and PrincipalProcedureCode start null.
    /// </summary>
    public class ClaimInstitutionalFields {
        public ClaimInstitutionalFields() {
            OtherProcedureCodes = new List<ClaimProcedureCode>();
            ReasonDiagnoses = new List<ClaimDiagnosis>();
            ECodes = new List<ClaimDiagnosis>();
            ConditionCodes = new List<string>();
            OccurrenceCodes = new List<ClaimOccurrenceCode>();
            OccurrenceSpans = new List<ClaimOccurrenceSpan>();
            ValueCodes = new List<ClaimValueCode>();
        }

        public string AdmissionDateHour { get; set; }
        public string DischargeDateHour { get; set; }

        //use override description to display instead of Type.ToString()
        public AdmissionType? AdmissionType { get; set; }

        public string BillTypeCode { get; set; }

        public DateTime? OnsetDate { get; set; }

        public ClaimProcedureCode PrincipalProcedureCode { get; set; }
        public List<ClaimProcedureCode> OtherProcedureCodes { get; set; }

        public ClaimDiagnosis PrincipalDiagnosis { get; set; }
        public ClaimDiagnosis AdmittingDiagnosis { get; set; }
        public List<ClaimDiagnosis> ReasonDiagnoses { get; set; }

        public List<ClaimDiagnosis> ECodes { get; set; }
        public string AdmissionSourceCode { get; set; }
        public string PpsCode { get; set; }
        public List<string> ConditionCodes { get; set; }
        public List<ClaimOccurrenceCode> OccurrenceCodes { get; set; }
        public List<ClaimOccurrenceSpan> OccurrenceSpans { get; set; }
        public List<ClaimValueCode> ValueCodes { get; set; }
        public DateTime? StatementStartDate { get; set; }
        public DateTime? StatementEndDate { get; set; }

        public string AttendingProviderId { get; set; }
        public string OperatingProviderId { get; set; }
        public string OtherProvider1Id { get; set; }
        public string OtherProvider2Id { get; set; }

        public string AttendingProviderFirstName { get; set; }
        public string AttendingProviderLastName { get; set; }
        public string AttendingProviderMiddleName { get; set; }
        public string AttendingProviderNpi { get; set; }

        public string OperatingProviderFirstName { get; set; }
        public string OperatingProviderLastName { get; set; }
        public string OperatingProviderMiddleName { get; set; }
        public string OperatingProviderNpi { get; set; }

        public string OtherProvider1FirstName { get; set; }
        public string OtherProvider1LastName { get; set; }
        public string OtherProvider1MiddleName { get; set; }
        public string OtherProvider1Npi { get; set; }

        public string OtherProvider2FirstName { get; set; }
        public string OtherProvider2LastName { get; set; }
        public string OtherProvider2MiddleName { get; set; }
        public string OtherProvider2Npi { get; set; }

        public string PatientStatusCode { get; set; }
    }

    /// <summary>
    /// Only EopMessageCodes is created here. RenderingProvider, BenefitPlan and AdjudicationInfo
    /// stay null until assigned.
    /// </summary>
    public class ClaimService {
        public ClaimService() {
            EopMessageCodes = new List<string>();
        }
        public int Sequence { get; set; }

        /// <summary>
        /// This and ToDate are non-nullable, so an unset line carries default(DateTime) into the
        /// claim-level Min and Max in the Claim constructor.
        /// </summary>
        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }

        public string PlaceOfService { get; set; }

        /// <summary>
        /// This attribute and the one on RevenueCode name each other, each with a null argument, so
        /// the two properties are declared as a linked pair for validation.
        /// </summary>
        [RequiredIf(nameof(RevenueCode), null)]
        public string Code { get; set; }
        public string Description { get; set; }

        public string Modifier1 { get; set; }
        public string Modifier2 { get; set; }
        public string Modifier3 { get; set; }
        public string Modifier4 { get; set; }
        public char? DiagnosisPointer1 { get; set; }
        public char? DiagnosisPointer2 { get; set; }
        public char? DiagnosisPointer3 { get; set; }
        public char? DiagnosisPointer4 { get; set; }

        /// <summary>
        /// Charges uses decimal while Units and ApprovedUnits use float, so unit counts can carry
        /// binary rounding that the money fields do not.
        /// </summary>
        public decimal Charges { get; set; }
        public float Units { get; set; }
        public ClaimServiceUnitType? UnitType { get; set; }

        public string ImportedRenderingProviderId { get; set; }
        public ProviderInfo RenderingProvider { get; set; }

        public string StandardizedRemarkCode { get; set; }

        public string ServiceType { get; set; }

        public string RenderingProviderLastName { get; set; }
        public string RenderingProviderFirstName { get; set; }
        public string RenderingProviderNpi { get; set; }
        public SimpleAddress RenderingProviderAddress { get; set; }
        public string RenderingProviderExternalId { get; set; }
        public string RenderingProviderTaxonomy { get; set; }

        //This will contain whatever ID they use to identify this service in the sending file
        //(ie, the old claim id from their core for an 837)
        public string ExternalId { get; set; }

        public string AdjustedExternalId { get; set; }

        public decimal? IneligibleAmount { get; set; }

        public decimal? AllowedAmount { get; set; }

        public decimal? MemberShare { get; set; }

        public decimal? WithholdAmount { get; set; }
        public decimal? WriteOff { get; set; }

        public decimal? ContractedAmount { get; set; }
        public decimal? NetAmount { get; set; }

        public decimal? Deductible { get; set; }
        public bool? EpsdtPlan { get; set; }
        public string DrugCode { get; set; }
        public string PrimaryCodeType { get; set; }
        public string SecondaryCodeType { get; set; }

        [RequiredIf(nameof(Code), null)]
        public string RevenueCode { get; set; }

        public string RevenueCodeDescription { get; set; }

        public string OralCavityCode { get; set; }
        public string ToothCode { get; set; }
        public string ToothSurfaceCode { get; set; }

        public List<string> EopMessageCodes { get; set; }

        public decimal? Copay { get; set; }
        public decimal? Contracted { get; set; }
        public decimal? ExternalPricing { get; set; }
        public decimal? Sequestration { get; set; }
        public decimal? PlanPaid { get; set; }
        public float? ApprovedUnits { get; set; }


        public ClaimServiceStatus Status { get; set; }

        public DateTime? AdjudicationUpdatedDate { get; set; }
        public string AdjudicationUpdatedByUsername { get; set; }

        //need this to determine whether recoup line should still be removed if payment info changes
        public string PaymentInfoLastChangedByUsername { get; set; }

        public BenefitPlanInfo BenefitPlan { get; set; }
        public string BenefitPlanCategoryName { get; set; }

        public string PaymentGroup { get; set; }

        public string GlCode { get; set; }

        public decimal? DrugQuantity { get; set; }

        public string DrugUnit { get; set; }
        public EncounterExclusionReason? ExcludeEncounterReason { get; set; }
        public string ExternalPricingApcCode { get; set; }
        public string ExternalPricingInfo { get; set; }

        /// <summary>
        /// Null on a new ClaimService; a caller creates a ClaimLineAdjudicationInfo before writing
        /// to its Log.
        /// </summary>
        public ClaimLineAdjudicationInfo AdjudicationInfo { get; set; }

    }

    /// <summary>
    /// As a record, this type compares its private fields for equality. _log is compared by
    /// reference, so two instances with identical log lines in different lists are unequal, and a
    /// copy made with "with" shares the same list.
    /// </summary>
    public record ClaimLineAdjudicationInfo {
        private string _paymentContractName;//from use detail section of UI

        private AssignedFeeScheduleType? _feeScheduleType; // from use detail section of UI
        private string _feeScheduleName; // from use detail section of UI
        private PaymentMethodType _paymentMethodType;
        /// <summary>
        /// Created by the constructor, so Log starts as an empty list, but the Log setter accepts
        /// null.
        /// </summary>
        private List<string> _log;

        public string PaymentContractName {
            get => _paymentContractName;
            set => _paymentContractName = value;
        }

        // from use detail section of UI
        public AssignedFeeScheduleType? FeeScheduleType {
            get => _feeScheduleType;
            set => _feeScheduleType = value;
        }

        // from use detail section of UI
        public string FeeScheduleName {
            get => _feeScheduleName;
            set => _feeScheduleName = value;
        }

        /// <summary>
        /// PaymentMethod is a non-nullable enum, so until it is assigned it holds the enum's zero
        /// value.
        /// </summary>
        public PaymentMethodType PaymentMethod {
            get => _paymentMethodType;
            set => _paymentMethodType = value;
        }

        public List<string> Log {
            get => _log;
            set => _log = value;
        }

        public ClaimLineAdjudicationInfo() {
            _log = new List<string>();
        }
    }

    /// <summary>
    /// With the parameterless constructor, DiagnosisCodeInfo stays null and reading Code throws
    /// NullReferenceException until it is assigned.
    /// </summary>
    public class ClaimDiagnosis {
        public ClaimDiagnosis() {
        }

        /// <summary>
        /// Wraps the code in a new DiagnosisCodeDescription with only Code set. The other arguments
        /// default to no index, sequence 0 and no present-on-admission value. For example, passing
        /// a code string, 'A' and 1 gives Index 'A', Sequence 1 and a null
        /// PresentOnAdmissionIndicator.
        /// </summary>
        public ClaimDiagnosis(string code, char? index = null, int sequence = 0, PresentOnAdmissionIndicator? poa = null) {
            DiagnosisCodeInfo = new DiagnosisCodeDescription {
                Code = code
            };
            Index = index;
            Sequence = sequence;
            PresentOnAdmissionIndicator = poa;
        }

        /// <summary>
        /// The DataAnnotations Required check fails when this is null, which is the state the
        /// parameterless constructor leaves it in.
        /// </summary>
        [Required]
        public DiagnosisCodeDescription DiagnosisCodeInfo { get; set; }

        public int Sequence { get; set; }

        /// <summary>
        /// This property is referred to as 'DiagnosisPointer' in our 849.
        /// </summary>
        public char? Index { get; set; } //could be A-Z
        /// <summary>
        /// Code is derived from DiagnosisCodeInfo and is excluded from System.Text.Json output, so
        /// the code is serialized only once, inside DiagnosisCodeInfo. It has no setter, so it is
        /// not read back either.
        /// </summary>
        [JsonIgnore]
        public string Code => DiagnosisCodeInfo.Code;

        //This property is null unless this is part of a hospital claim
        public PresentOnAdmissionIndicator? PresentOnAdmissionIndicator { get; set; }
    }

    public class ClaimOccurrenceCode {
        public string Code { get; set; }
        public DateTime? Date { get; set; }
        public string Position { get; set; }
    }

    public class ClaimOccurrenceSpan {
        public string Code { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Position { get; set; }
    }

    /// <summary>
    /// Index here is a non-nullable int that defaults to 0, unlike the nullable char Index on
    /// ClaimDiagnosis.
    /// </summary>
    public class ClaimProcedureCode {
        public string Code { get; set; }
        public DateTime? Date { get; set; }
        public int Index { get; set; }
    }

    /// <summary>
    /// Amount is non-nullable, so a value code whose amount was never set reads as 0.
    /// </summary>
    public class ClaimValueCode {
        public string Code { get; set; }
        public decimal Amount { get; set; }

    }

    /// <summary>
    /// Text is the only property marked Required. Links starts empty, and CreatedDate stays null
    /// unless a caller sets it.
    /// </summary>
    public class ClaimNote {
        [Required]
        public string Text { get; set; }

        /// <summary>
        /// An unassigned Type reads as Generic, because Generic is the enum's first member and has
        /// the value 0.
        /// </summary>
        public ClaimNoteType Type { get; set; }

        public string CreatedBy { get; set; }
        public DateTime? CreatedDate { get; set; }

        public List<string> Links { get; set; } = new();
    }


    /// <summary>
    /// The members take implicit values: Generic is 0 and Review is 1. Reordering them or inserting
    /// a member ahead of them changes the numbers that any stored or serialized numeric values map
    /// to.
    /// </summary>
    public enum ClaimNoteType {
        Generic,
        Review
    }
}
