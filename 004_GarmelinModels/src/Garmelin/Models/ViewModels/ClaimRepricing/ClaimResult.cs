/*
 * Describes the result of repricing a claim as a tree of plain data classes with no behavior of
 * their own. A ClaimResult carries claim-level status and messages, one RepriceSummary for the
 * whole claim, and a ServiceLineResult per line; each line holds its own RepriceDetail and
 * EditDetail. RepriceSummary has one slot per payment method, and several of those reuse the
 * shared WageIndex and DRG types. OPPS, MPFS, Adjustment and Factor appear at both summary and
 * line level. Lists have no initializer and stay null until assigned, while unset decimals read as
 * zero.
 */
namespace Garmelin.Models.ViewModels.ClaimRepricing
{
    /// <summary>
    /// Top of the tree. ServiceLineResults pairs each billed line with its own outcome, kept apart
    /// from the claim-wide figures in RepriceSummary.
    /// </summary>
    public class ClaimResult
    {
        public string ClaimId { get; set; }
        public string ProcessStatus { get; set; }
        public List<Message> Messages { get; set; }
        public RepriceSummary RepriceSummary { get; set; }
        public List<ServiceLineResult> ServiceLineResults { get; set; }
    }

    /// <summary>
    /// Claim-level totals plus one object per payment method. Nothing here ties PaymentType to
    /// which of Acute through MPFS is filled, so a consumer has to null-check each slot.
    /// </summary>
    public class RepriceSummary
    {
        public string SummaryType { get; set; }
        public string PaymentType { get; set; }
        public decimal TotalBilledCharges { get; set; }
        public decimal TotalCoveredCharges { get; set; }
        public decimal TotalCoveredDays { get; set; }
        public decimal TotalAllowedAmount { get; set; }
        public decimal TotalCopayAmount { get; set; }
        public decimal DeductibleAmount { get; set; }
        public Acute Acute { get; set; }
        public LTC LTC { get; set; }
        public PerDiem PerDiem { get; set; }
        public Psych Psych { get; set; }
        public Rehab Rehab { get; set; }
        public SNF SNF { get; set; }
        public OPPS OPPS { get; set; }
        public MPFS MPFS { get; set; }
        /// <summary>
        /// The fully qualified names resolve to the Adjustment and Factor classes in this same
        /// namespace, the same types that RepriceDetail uses.
        /// </summary>
        public List<Garmelin.Models.ViewModels.ClaimRepricing.Adjustment> Adjustments { get; set; }
        public List<Garmelin.Models.ViewModels.ClaimRepricing.Factor> Factors { get; set; }
        public string Formula { get; set; }

    }

    /// <summary>
    /// A named decimal amount. The same class lists adjustments for the whole claim and for each
    /// service line.
    /// </summary>
    public class Adjustment
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }

    /// <summary>
    /// Unlike Adjustment, Value here is a string, so a numeric factor must be parsed by the
    /// consumer before any arithmetic.
    /// </summary>
    public class Factor
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// Shared by RepriceSummary and RepriceDetail. Its bool fields default to false, so an absent
    /// flag and an explicit false look the same.
    /// </summary>
    public class MPFS
    {
        public string Disposition { get; set; }
        public string Carrier { get; set; }
        public string Locality { get; set; }
        public bool Bundled { get; set; }
        public bool MPPR { get; set; }
        public bool HighestPaid { get; set; }
        public bool MultiSurge { get; set; }
        public bool EndoRulesApplied { get; set; }
        public string EndoFamily { get; set; }
        public string MultiSurgeReductionMethod { get; set; }
        /// <summary>
        /// Left unset, this multiplier reads 0 rather than 1.
        /// </summary>
        public decimal ModifierReductionMultiplier { get; set; }
        public bool PaidByCost { get; set; }
        public string MultipleProcedureIndicator { get; set; }
    }

    /// <summary>
    /// One entry in OPPS.OCEs, pairing an Edit code and comment with an Action string.
    /// </summary>
    public class OCE
    {
        public Edit Edit { get; set; }
        public string Action { get; set; }
    }

    public class Edit
    {
        public string Code { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// Shared between the claim summary and the line detail. The APC flag and method fields are
    /// kept as raw strings and are not parsed here.
    /// </summary>
    public class OPPS
    {
        public WageIndex WageIndex { get; set; }
        public string APCGrouperVersion { get; set; }
        public string APCGrouperErrorCode { get; set; }
        public List<OCE> OCEs { get; set; }
        public string APCCode { get; set; }
        public decimal APCPayment { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal OutlierAmount { get; set; }
        public decimal PassThruAmount { get; set; }
        public bool Bundled { get; set; }
        public bool AlwaysTherapy { get; set; }
        public bool AlwaysTherapyFull { get; set; }
        public string APCPaymentFlag { get; set; }
        public string APCDiscountFormula { get; set; }
        public string APCDenialFlag { get; set; }
        public string APCPackagingFlag { get; set; }
        public string APCPaymentAdjustmentFlag { get; set; }
        public string APCPaymentMethod { get; set; }
        public string APCActionFlag { get; set; }
        public string APCCompositeAdjustmentFlag { get; set; }
    }

    /// <summary>
    /// One element of SNF.PDPMDetails. Each element carries its own component groups, rates and a
    /// nested VariablePerDiems list.
    /// </summary>
    public class PDPMDetail
    {
        public string ComponentGroupNT { get; set; }
        public string ComponentGroupNursing { get; set; }
        public string ComponentGroupOT { get; set; }
        public string ComponentGroupPT { get; set; }
        public string ComponentGroupSLP { get; set; }
        public decimal DayOneNonTherapyMultiplier { get; set; }
        public decimal DayOneTherapyMultiplier { get; set; }
        /// <summary>
        /// FirstDay and LastDay are decimals rather than dates, as they are in VariablePerDiem.
        /// </summary>
        public decimal FirstDay { get; set; }
        public string HippsCode { get; set; }
        public decimal HIVAddon { get; set; }
        public decimal HIVAdjustedNursingRate { get; set; }
        public decimal LastDay { get; set; }
        public string RugNT { get; set; }
        public string RugNursing { get; set; }
        public string RugOT { get; set; }
        public string RugPT { get; set; }
        public string RugSLP { get; set; }
        public decimal TotalDayOnePerDiemPayment { get; set; }
        public decimal UnadjustedRateNCM { get; set; }
        public decimal UnadjustedRateNTA { get; set; }
        public decimal UnadjustedRateNursing { get; set; }
        public decimal UnadjustedRateOT { get; set; }
        public decimal UnadjustedRatePT { get; set; }
        public decimal UnadjustedRateSLP { get; set; }
        public decimal Units { get; set; }
        public decimal WageAdjustedRateNCM { get; set; }
        public decimal WageAdjustedRateNTA { get; set; }
        public decimal WageAdjustedRateNursing { get; set; }
        public decimal WageAdjustedRateOT { get; set; }
        public decimal WageAdjustedRatePT { get; set; }
        public decimal WageAdjustedRateSLP { get; set; }
        public List<VariablePerDiem> VariablePerDiems { get; set; }
    }

    /// <summary>
    /// Nested under PDPMDetail. DaysInRange, FirstDay and LastDay are stored side by side, and
    /// nothing here checks that they agree.
    /// </summary>
    public class VariablePerDiem
    {
        public decimal DaysInRange { get; set; }
        public decimal FirstDay { get; set; }
        public decimal LastDay { get; set; }
        public decimal NonTherapyMultiplier { get; set; }
        public decimal PaymentNCM { get; set; }
        public decimal PaymentNTA { get; set; }
        public decimal PaymentNursing { get; set; }
        public decimal PaymentOT { get; set; }
        public decimal PaymentPT { get; set; }
        public decimal PaymentSLP { get; set; }
        public decimal TherapyMultiplier { get; set; }
        public decimal TotalOneDayPayment { get; set; }
        public decimal TotalVariablePerDiemPayment { get; set; }
    }

    /// <summary>
    /// The SNF slot of RepriceSummary; its per-stay breakdown lives in PDPMDetails.
    /// </summary>
    public class SNF
    {
        public WageIndex WageIndex { get; set; }
        public decimal PerDiem { get; set; }
        public List<PDPMDetail> PDPMDetails { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal PassThroughAmount { get; set; }
    }

    /// <summary>
    /// Rehab, Psych, LTC and Acute each embed their own WageIndex, plus a CMG here or a DRG in the
    /// other three.
    /// </summary>
    public class Rehab
    {
        public WageIndex WageIndex { get; set; }
        public CMG CMG { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal FederalPayment { get; set; }
        public decimal HospitalPayment { get; set; }
        public decimal LowIncomePatientsAdjustment { get; set; }
        public decimal OutlierAmount { get; set; }
        public decimal TeachingAdjustment { get; set; }
        public decimal PassThroughAmount { get; set; }
    }

    /// <summary>
    /// Referenced only from Rehab; Code is a string, while GMLOS and Weight are decimals.
    /// </summary>
    public class CMG
    {
        public string Code { get; set; }
        public decimal GMLOS { get; set; }
        public decimal Weight { get; set; }
    }

    /// <summary>
    /// The per diem payment slot. PerDiem here is a class, while SNF.PerDiem is a decimal amount
    /// with the same name.
    /// </summary>
    public class PerDiem
    {
        public WageIndex WageIndex { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal BasePerDiem { get; set; }
        public decimal PassThroughAmount { get; set; }
    }

    /// <summary>
    /// CoMorbidities lists diagnosis codes with their multipliers, and ECTUnits is a decimal stored
    /// alongside ECTPayment.
    /// </summary>
    public class Psych
    {
        public WageIndex WageIndex { get; set; }
        public DRG DRG { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal ECTPayment { get; set; }
        public decimal ECTUnits { get; set; }
        public decimal FederalPayment { get; set; }
        public decimal HospitalPayment { get; set; }
        public decimal OutlierAmount { get; set; }
        public decimal TeachingAdjustment { get; set; }
        public decimal PassThroughAmount { get; set; }
        public List<CoMorbidity> CoMorbidities { get; set; }
    }

    public class CoMorbidity
    {
        public string DiagnosisCode { get; set; }
        public decimal Multiplier { get; set; }
    }

    /// <summary>
    /// Operating and capital components are held as separate decimals. No total is computed here;
    /// UnadjustedPayment and PassThroughAmount are stored alongside them.
    /// </summary>
    public class Acute
    {
        public WageIndex WageIndex { get; set; }
        public DRG DRG { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal CapitalDSH { get; set; }
        public decimal CapitalFSP { get; set; }
        public decimal CapitalHSP { get; set; }
        public decimal CapitalIME { get; set; }
        public decimal CapitalOutlier { get; set; }
        public decimal OperatingDSH { get; set; }
        public decimal OperatingFSP { get; set; }
        public decimal OperatingHSP { get; set; }
        public decimal OperatingIME { get; set; }
        public decimal OperatingOutlier { get; set; }
        public decimal OrganAcquisitionCharges { get; set; }
        public decimal PassThroughAmount { get; set; }
    }

    /// <summary>
    /// Shared by Acute, Psych and LTC. It carries both the acute and the long-term care GMLOS and
    /// weight, and SOI and ROM are decimals rather than codes.
    /// </summary>
    public class DRG
    {
        public string Version { get; set; }
        public string Code { get; set; }
        public decimal SOI { get; set; }
        public decimal ROM { get; set; }
        public decimal AcuteGMLOS { get; set; }
        public decimal LongTermCareGMLOS { get; set; }
        public decimal AcuteWeight { get; set; }
        public decimal LongTermCareWeight { get; set; }
    }

    /// <summary>
    /// Embedded in Acute, LTC, PerDiem, Psych, Rehab, SNF and OPPS. EffectiveDate is a string, so
    /// this model does no date parsing or validation.
    /// </summary>
    public class WageIndex
    {
        public decimal Factor { get; set; }
        public string CBSA { get; set; }
        public string ProviderID { get; set; }
        public string EffectiveDate { get; set; }
    }

    /// <summary>
    /// Like Acute and Psych, it pairs a WageIndex with a DRG; CalculationMethod is an unparsed
    /// string.
    /// </summary>
    public class LTC
    {
        public WageIndex WageIndex { get; set; }
        public DRG DRG { get; set; }
        public decimal UnadjustedPayment { get; set; }
        public decimal FederalPayment { get; set; }
        public decimal HospitalPayment { get; set; }
        public decimal OutlierAmount { get; set; }
        public decimal PassThroughAmount { get; set; }
        public string CalculationMethod { get; set; }
    }

    /// <summary>
    /// One billed line and its outcome. ServiceFrom stays a string and Modifiers a list of strings,
    /// and both pass through unchanged.
    /// </summary>
    public class ServiceLineResult
    {
        public string NDC { get; set; }
        public decimal NDCUnits { get; set; }
        public string NDCUnitOfMeasure { get; set; }
        public string ID { get; set; }
        public string RevenueCode { get; set; }
        public string ProcedureCode { get; set; }
        public List<string> Modifiers { get; set; }
        public decimal BilledCharges { get; set; }
        public decimal BilledUnits { get; set; }
        public string ServiceFrom { get; set; }
        public string ProcessStatus { get; set; }
        public List<Message> Messages { get; set; }
        public RepriceDetail RepriceDetail { get; set; }
        public EditDetail EditDetail { get; set; }

    }

    /// <summary>
    /// Line-level counterpart of RepriceSummary. It reuses OPPS, MPFS, Adjustment and Factor but
    /// has no Acute, SNF or other per-method slots.
    /// </summary>
    public class RepriceDetail
    {
        public string DetailType { get; set; }
        /// <summary>
        /// StatusIndicator is a code and comment pair with the same shape as Message.
        /// </summary>
        public StatusIndicator StatusIndicator { get; set; }
        public string PaymentType { get; set; }
        public decimal AllowedAmount { get; set; }
        public decimal AllowedUnits { get; set; }
        public decimal CopayAmount { get; set; }
        public decimal MedicarePayment { get; set; }
        public OPPS OPPS { get; set; }
        public MPFS MPFS { get; set; }
        public List<Adjustment> Adjustments { get; set; }
        public List<Factor> Factors { get; set; }
        public string Formula { get; set; }
    }
    /// <summary>
    /// Groups the edits raised for one line by kind. Each list is null rather than empty until it
    /// is assigned.
    /// </summary>
    public class EditDetail
    {
        public List<AgeEdit> AgeEdits { get; set; }
        public List<DataEdit> DataEdits { get; set; }
        public List<GenderEdit> GenderEdits { get; set; }
        public List<MUE> MUEs { get; set; }
        public List<CCIEdit> CCIEdits { get; set; }
        public List<PolicyEdit> PolicyEdits { get; set; }

    }
    /// <summary>
    /// DiagnosisCodes is a list, so one policy edit can cite several codes; Hierarchy is a decimal.
    /// </summary>
    public class PolicyEdit
    {
        public string PolicyType { get; set; }
        public List<string> DiagnosisCodes { get; set; }
        public string ArticleId { get; set; }
        public string ArticleTitle { get; set; }
        public string ArticleGuidance { get; set; }
        public decimal Hierarchy { get; set; }
        public string PolicyStatus { get; set; }
        public string SectionStatus { get; set; }
    }
    /// <summary>
    /// Holds both AllowedUnits and BilledUnits as decimals; no comparison between them happens
    /// here.
    /// </summary>
    public class MUE
    {
        public decimal AllowedUnits { get; set; }
        public decimal BilledUnits { get; set; }
        public string Comment { get; set; }
        public string Rationale { get; set; }
    }
    public class GenderEdit
    {
        public string AllowedGender { get; set; }
        public string BilledGender { get; set; }
        public string Comment { get; set; }
        public string DiagnosisCode { get; set; }
    }
    public class DataEdit
    {
        public string DataType { get; set; }
        public string Data { get; set; }
        public string Comment { get; set; }
    }
    /// <summary>
    /// BilledAge and AllowedAgeRange are strings, so the range is not parsed into bounds.
    /// </summary>
    public class AgeEdit
    {
        public string BilledAge { get; set; }
        public string AllowedAgeRange { get; set; }
        public string DiagnosisCode { get; set; }

        public string Comment { get; set; }
    }
    public class CCIEdit
    {
        public string ColumnOne { get; set; }
        public string ColumnTwo { get; set; }
        public string Comment { get; set; }
    }
    public class StatusIndicator
    {
        public string Code { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// A code and comment pair used in both ClaimResult.Messages and ServiceLineResult.Messages.
    /// </summary>
    public class Message
    {
        public string Code { get; set; }
        public string Comment { get; set; }
    }
}
