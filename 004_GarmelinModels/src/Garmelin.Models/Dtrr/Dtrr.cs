/*
 * Holds one Dtrr record as a BaseEntity: a linked member, a review flag, a status and a closed
 * date, followed by the record's fields. Most fields are kept as raw strings, and dates are parsed
 * to nullable DateTime. The record also keeps a list of timestamped notes. AddNote appends to
 * Notes, NotesToString renders every note newest first as Blazor markup, and MostRecentNotePreview
 * shortens the newest note for compact display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Components;

namespace Garmelin.Models
{
    public class Dtrr : BaseEntity
    {
        /// <summary>
        /// Member is kept apart from the record's own identity fields below (BeneficiaryId, names,
        /// birth date); nothing here reconciles the two.
        /// </summary>
        public MemberInfo Member { get; set; }
        public bool Reviewed { get; set; }
        /// <summary>
        /// Status and ClosedDate are set independently; nothing here keeps ClosedDate in step with
        /// Status.
        /// </summary>
        public DtrrStatus Status { get; set; }
        public DateTime? ClosedDate { get; set; }
        public string BeneficiaryId { get; set; }
        public string Surname { get; set; }
        public string FirstName { get; set; }
        public string MiddleInitial { get; set; }
        public string GenderCode { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string RecordType { get; set; }
        public string ContractNumber { get; set; }
        public string StateCode { get; set; }
        public string CountyCode { get; set; }
        public string DisabilityIndicator { get; set; }
        public string HospiceIndicator { get; set; }
        public string InstitutionalIndicator { get; set; }
        public string EsrdIndicator { get; set; }
        public string TransactionReplyCode { get; set; }
        public string TransactionCode { get; set; }
        public string EntitlementTypeCode { get; set; }
        public DateTime? EffectiveDate { get; set; }
        public string WAIndicator { get; set; }
        public string PlanBenefitPackageId { get; set; }
        public DateTime? TransactionDate { get; set; }
        public string UiInitiatedChangeFlag { get; set; }
        public DateTime? DefinedDate { get; set; }
        public string DistrictOfficeCode { get; set; }
        public string PreviousPartDContractPbp { get; set; }
        public string SepReasonCode { get; set; }
        public string SourceId { get; set; }
        public string PriorPlanBenefitPackageId { get; set; }
        public DateTime? ApplicationDate { get; set; }
        public string UiUserOrganizationDesignation { get; set; }
        public string OutOfAreaFlag { get; set; }
        public string SegmentNumber { get; set; }
        /// <summary>
        /// Premium, penalty and subsidy amounts in this class are strings, so any numeric use needs
        /// parsing by the reader.
        /// </summary>
        public string PartCBeneficiaryPremium { get; set; }
        public string PartDBeneficiaryPremium { get; set; }
        public string ElectionTypeCode { get; set; }
        public string EnrollmentSourceCode { get; set; }
        public string PartDOptOutFlag { get; set; }
        public string PremiumWitholdOptionsPartsCD { get; set; }
        public string CumulativeNumberofUncoveredMonths { get; set; }
        public string CreditableCoverageFlag { get; set; }
        public string EmployerSubsidyOverrideFlag { get; set; }
        /// <summary>
        /// Unlike the date fields, ProcessingTimestamp stays as text and is not parsed to DateTime.
        /// </summary>
        public string ProcessingTimestamp { get; set; }
        public DateTime? EndDate { get; set; }
        public string SubmittedNumberOfUncoveredMonths { get; set; }
        public string Ethnicity { get; set; }
        public string PreferredLanguageOtherThanEnglish { get; set; }
        public string AccessibleFormat { get; set; }
        public string SecondaryDrugInsuranceFlag { get; set; }
        public string SecondaryRxId { get; set; }
        public string SecondaryRxGroup { get; set; }
        public string EGHP { get; set; }
        public string PartDLowIncomePremiumSubsidyLevel { get; set; }
        public string LowIncomeCoPayCategory { get; set; }
        public DateTime? LowIncomePeriodEffectiveDate { get; set; }
        public string PartDLateEnrollmentPenaltyAmount { get; set; }
        public string PartDLateEnrollmentPenalytWaivedAmount { get; set; }
        public string PartDLateEnrollmentPenaltySubsidyAmount { get; set; }
        public string LowIncomePartDPremiumSubsidyAmount { get; set; }
        public string PartDRxBIN { get; set; }
        public string PartDRxPCN { get; set; }
        public string PartDRxGroup { get; set; }
        public string PartDRxId { get; set; }
        public string SecondaryRxBIN { get; set; }
        public string SecondaryRxPCN { get; set; }
        public string DeMinimusDifferentialAmount { get; set; }
        public string MspStatusFlag { get; set; }
        public DateTime? LowIncomePeriodEndDate { get; set; }
        public string LowIncomeSubsidySourceCode { get; set; }
        public string EnrolleeTypeFlagPbpLevel { get; set; }
        public string ApplicationDateIndicator { get; set; }
        public string TrcShortName { get; set; }
        public string DisenrollmentReasonCode { get; set; }
        public string MmpOptOutFlag { get; set; }
        public string CleanupId { get; set; }
        public string CaraStatusAddUpdateDeleteFlag { get; set; }
        public string PosDugEditStatus { get; set; }
        public string DrugClass { get; set; }
        public string PosDrugEditCode { get; set; }
        public DateTime? CaraStatusNotificationStartDate { get; set; }
        public DateTime? CaraStatusImplementationStartDate { get; set; }
        public DateTime? CaraStatusNotificationEndDate { get; set; }
        public string HospiceProviderNumber { get; set; }
        public string IcModelTypeIndicator { get; set; }
        public string IcModelEndDateReasonCode { get; set; }
        public string IcModelBenefitStatus { get; set; }
        public string UpdatedMedicaidStatusForCommunityRafBeneficiary { get; set; }
        public DateTime? CaraStatusImplementationEndDate { get; set; }
        public string PrescriberLimitation { get; set; }
        public string PharmacyLimitation { get; set; }
        public string Race { get; set; }
        public string SystemAssignedTransactionTrackingId { get; set; }
        public string PlanAssignedTransactionTrackingId { get; set; }

        /// <summary>
        /// Starts empty, so AddNote and the note readers work on a new instance without a null
        /// check.
        /// </summary>
        public List<DtrrNote> Notes { get; set; } = new List<DtrrNote>();

        /// <summary>
        /// Stamps the note with local DateTime.Now rather than UTC and appends it; the text is
        /// stored exactly as given, including null or empty, and is encoded only when rendered.
        /// </summary>
        public void AddNote(string note)
        {
            Notes.Add(new DtrrNote()
            {
                Note = note,
                Created = DateTime.Now
            });
        }

        /// <summary>
        /// Returns a MarkupString, which Blazor renders as raw HTML. Each note's text is therefore
        /// HTML-encoded, while the timestamp and the strong and br tags are emitted as markup.
        /// </summary>
        public MarkupString NotesToString()
        {
            // Sorts newest first. A note with a null Created sorts after every dated note and
            // prints an empty timestamp, and an empty Notes list gives an empty string.
            return (MarkupString)string.Join("<br />",
                Notes.OrderByDescending(n => n.Created)
                    .Select(n => $"<strong>{n.Created:yyyy-MM-dd HH:mm}</strong> - {WebUtility.HtmlEncode(n.Note)}"));
        }

        /// <summary>
        /// Returns null when Notes is empty, because MaxBy yields null for an empty sequence of
        /// class instances.
        /// </summary>
        public string MostRecentNotePreview()
        {
            // MaxBy picks the latest Created. Notes with a null Created rank below any dated note,
            // and when several notes share the latest time, the first in list order wins.
            var result = Notes.MaxBy(n => n.Created)?.Note;
            // Notes longer than 50 characters are cut to their first 49 plus '...', so a
            // 60-character note becomes 52 characters, while a 50-character note is returned
            // whole.
            return result?.Length > 50 ? result[..49] + "..." : result;
        }
    }
}
