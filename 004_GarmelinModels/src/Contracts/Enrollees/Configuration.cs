/*
 * Holds one settings record, a BaseEntity made only of auto-properties that other code reads:
 * contact text, on/off flags, optional limits and counters, connection values, lists and a set of
 * payer locations. No method here reads or checks any of these values, so every rule about them is
 * applied by the code that reads them. Only Locations and ExportsResultsLimit get non-default
 * starting values. TemplatePaths, AssessmentTaskTypeIds, CreatableClaimTypes and
 * ServiceAuthFrequencyChangeTypesThatRequireApproval stay null until assigned. PayerLocation is
 * the element type of Locations, pairing a name, a SimpleAddress and a PayerLocationType with an
 * optional GL code segment.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Garmelin.Common.Extensions;
using Garmelin.Models.DataAnnotations;

namespace Garmelin.Models
{
    public class Configuration : BaseEntity
    {
        /// <summary>
        /// The constructor does nothing, so a new instance holds only what the initializers below
        /// give: null strings and collections, false flags, zero ints, an empty Locations list and
        /// an export limit of 10000.
        /// </summary>
        public Configuration()
        {
        }

        public string ShortName { get; set; }
        public string PayerName { get; set; }
        public string PayerAddress { get; set; }
        public string PayerCity { get; set; }
        public string PayerState { get; set; }
        public string PayerZip { get; set; }
        public string PayerPhone { get; set; }
        public string PayerEmergencyBackUpPlanPhone { get; set; }
        public string PayerFax { get; set; }
        public string PayerEmail { get; set; }
        public string PayerNpi { get; set; }
        public string PayerVendorId { get; set; }
        public string PayerTaxId { get; set; }
        public string PayerTaxonomyCode { get; set; }
        public string SubmissionAgentCode { get; set; }
        public bool SubmissionPadClientId { get; set; }
        public string MedicaidPlanNumber { get; set; }
        public string MedicaidSubmitterId { get; set; }
        public bool SubmitTestEncounterFiles { get; set; }
        public bool SubmitTestCtsBillFiles { get; set; }
        public string DefaultState { get; set; }
        public string AuthReviewTaskTypeId { get; set; }
        public string AuthApprovedNoteType { get; set; }
        public string AuthDeniedNoteType { get; set; }
        public bool ShowEmployerGroup { get; set; }
        public bool ShowDependents { get; set; }
        public bool ShowCategoryAuths { get; set; }
        public bool ShowActivity { get; set; }
        public bool ShowPartD { get; set; }
        public string PartDRxIDprefix { get; set; }
        public string PartDRxIDsuffix { get; set; }
        public string PartDRxBin { get; set; }
        public string PartDRxPcn { get; set; }
        public string PartDRxGroup { get; set; }
        /// <summary>
        /// Nullable, so an unset length (null) can be told apart from an explicit 0; no range is
        /// enforced here.
        /// </summary>
        public int? PartDRxIDlength { get; set; }
        public string KsmClientRegistrationVendorId { get; set; }
        public string KsmClientRegistrationRegion { get; set; }
        public string KsmSpecUnitsVendorId { get; set; }
        public string KsmSpecUnitsRegion { get; set; }
        public string KsmSpecUnitsVendorSite { get; set; }
        public string ProviderUserTimeZone { get; set; }
        public string ProviderSiteHelpText { get; set; }
        public string Website { get; set; }
        public string DefaultClaimPos { get; set; }
        public bool AllowUnpaidEop { get; set; }
        public bool SuppressEmails { get; set; }
        /// <summary>
        /// Null means no maximum was stored; the model does not check that a stored value is
        /// positive.
        /// </summary>
        public int? ClaimServiceLineMax { get; set; }
        /// <summary>
        /// Null until assigned; if built with the default comparer, keys match ordinally and
        /// case-sensitively, so key casing must agree with whatever looks them up.
        /// </summary>
        public Dictionary<string, string> TemplatePaths { get; set; }
        /// <summary>
        /// The three communication plan defaults are nullable, so null means no default rather than
        /// zero.
        /// </summary>
        public int? CommunicationPlanContactDefault { get; set; }
        public int? CommunicationPlanAssessmentDefault { get; set; }
        public int? CommunicationPlanMeetingDefault { get; set; }
        public string DoctorLetterAgencyName { get; set; }
        public bool ShowCopay { get; set; }
        public string MonthlyContactTaskTypeId { get; set; }
        /// <summary>
        /// An array rather than a list, and null until assigned; nothing here removes duplicate
        /// ids, so a reader that iterates it must handle both null and repeats.
        /// </summary>
        public string[] AssessmentTaskTypeIds { get; set; }
        public string CarePlanTaskTypeId { get; set; }
        public bool EncounterSubmissionSftp { get; set; }
        public bool CtsBillingSftp { get; set; }
        public string PlanHNumber { get; set; }
        public bool RapsEnabled { get; set; }
        /// <summary>
        /// Nullable; null means no cutoff date is stored, which is distinct from DateTime.MinValue.
        /// </summary>
        public DateTime? RapsCutoffDate { get; set; }
        public string RapsSubmitterId { get; set; }
        public bool SubmitTestRapsFiles { get; set; }
        public bool RapsSubmissionSftp { get; set; }
        public string RapsSubmissionRemoteSftpHost { get; set; }
        /// <summary>
        /// The port is held as text, like the other SFTP port setting further down, so parsing it
        /// to a number and handling a failed parse are left to the reader.
        /// </summary>
        public string RapsSubmissionRemoteSftpPort { get; set; }
        public string RapsSubmissionSftpUsername { get; set; }
        public string RapsSubmissionSftpPassword { get; set; }
        public string RapsSubmissionSftpOutbound { get; set; }
        public string PcmConnectionString { get; set; }
        public string PatientPingId { get; set; }
        public bool AutoExcludeInactiveWaiverForEncounters { get; set; }
        public string ZelisClientNumber { get; set; }
        public string ZelisTranslationId { get; set; }
        public string ZelisSubmissionRemoteSftpHost { get; set; }
        public string ZelisSubmissionRemoteSftpPort { get; set; }
        public string ZelisSubmissionSftpUsername { get; set; }
        public string ZelisSubmissionSftpPassword { get; set; }
        public string ZelisSubmissionSftpOutbound { get; set; }
        /// <summary>
        /// A plain int, so an unset value reads as 0 rather than null, unlike the nullable defaults
        /// above; the same holds for DaysTillClaimOverdue.
        /// </summary>
        public int DaysTillDraftOverdue { get; set; }
        public bool OverrideTaskWatcherNotifications { get; set; }
        public string CmsPricerBaseUrl { get; set; }
        public string CmsPricerApiKey { get; set; }
        public int DaysTillClaimOverdue { get; set; }
        public bool PreventNegativeChecks { get; set; }
        public List<ClaimType> CreatableClaimTypes { get; set; }
        public bool UseModifierWhiteList { get; set; }
        public string GlCodeTemplate { get; set; }
        public bool GenerateCheckNumbers { get; set; }
        /// <summary>
        /// A stored counter kept beside GenerateCheckNumbers; this class never advances it, so
        /// incrementing and saving the next number are left to its readers.
        /// </summary>
        public int NextCheckNumber { get; set; }
        public string BankAccountNumber { get; set; }
        public string ClaimshopRepricerBaseUrl { get; set; }
        public string ClaimshopRepricerApiKey { get; set; }
        /// <summary>
        /// The explicit false initializers here and below match the bool default, so they change
        /// nothing at runtime and only make the starting value visible.
        /// </summary>
        public bool AttemptAuthMatching { get; set; } = false;
        public string IdmUserId { get; set; }
        public string PbpDual { get; set; }
        public string PbpMedicare { get; set; }
        public string HhaxPayerId { get; set; }
        public bool EnableExternalIntegration { get; set; } = false;
        public bool StageOfChangeVisibility { get; set; } = false;
        public bool ResponsiblePartyVisibility { get; set; } = false;
        public bool RiskFactorsVisibility { get; set; } = false;
        public string SupportName { get; set; }
        public string SupportEmail { get; set; }
        public string SupportPhoneNumber { get; set; }
        /// <summary>
        /// Null until assigned, unlike Locations below; a reader that iterates it must handle null.
        /// </summary>
        public List<FrequencyChangeType> ServiceAuthFrequencyChangeTypesThatRequireApproval { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it or iterate it without a null check
        /// unless something later assigns null.
        /// </summary>
        public List<PayerLocation> Locations { get; set; } = new List<PayerLocation>();
        /// <summary>
        /// Defaults to 10000 when not overwritten; the value is not range-checked here, so 0 or a
        /// negative number reaches readers as is.
        /// </summary>
        public int ExportsResultsLimit { get; set; } = 10000;
    }

    /// <summary>
    /// A location entry that is not a BaseEntity and declares no id, so it is identified only by
    /// its place in Locations.
    /// </summary>
    public class PayerLocation
    {
        public string Name { get; set; }
        public SimpleAddress Address { get; set; }
        public PayerLocationType Type { get; set; }
        /// <summary>
        /// Optional - Represents the GL Code segment for this location
        /// </summary>
        public string GlCodeSegment { get; set; }
    }
}
