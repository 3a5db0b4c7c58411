/*
 * Defines four property-only row models for exports of claim data at the service-line level, where
 * each public property is one output column and only one computed flag holds any logic. The models
 * overlap in content, such as member, procedure code, units, amounts and provider, but differ in
 * column names and types, so each export keeps its own shape. Nullable dates mark values that may
 * be absent for a given line.
 */
using System;
using Microsoft.AspNetCore.Components.RenderTree;
using static Garmelin.Models.Extensions;

namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// The fullest row, mixing claim-level fields such as payment and status data with line-level
    /// fields such as code, modifiers, units and amounts; dates of service and receipt are
    /// required, other dates nullable.
    /// </summary>
    public class ClaimByServiceExportModel
    {
        public string ClaimNumber { get; set; }
        public DateTime DateOfService { get; set; }
        public string WeekdaysToProcess { get; set; }
        public DateTime? PaymentDate { get; set; }
        public DateTime? CheckMailDate { get; set; }
        public string PaymentNumber { get; set; }
        public DateTime ReceivedDate { get; set; }
        public DateTime? CleanDate { get; set; }
        public string MemberId { get; set; }
        public string MemberName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string BillingProviderName { get; set; }
        public string CPTCode { get; set; }
        public string Mod1 { get; set; }
        public string Mod2 { get; set; }
        public string CPTDescription { get; set; }
        /// <summary>
        /// Units are float and amounts decimal, so fractional units are allowed while money keeps
        /// exact decimal precision.
        /// </summary>
        public float BilledUnits { get; set; }
        public float ApprovedUnits { get; set; }
        public decimal BilledAmount { get; set; }
        public decimal ApprovedAmount { get; set; }
        /// <summary>
        /// Computed on each read rather than stored: billed 100.00 with approved 60.00 gives true,
        /// while approved equal to billed gives false, and so does an approved amount above billed.
        /// </summary>
        public bool PartiallyPaid => ApprovedAmount < BilledAmount;
        public string ClaimLineStatus { get; set; }
        public string EopCodes { get; set; }
        public string EopCodeDescription { get; set; }
        public string ClaimSource { get; set; }
        public string LocationName { get; set; }
        public string LocationAddress { get; set; }
        public string BillingProviderId { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string ProcessedUsingBenefitPlan { get; set; }
        public string PaymentGroup { get; set; }
        public string PlaceOfService { get; set; }
        public string EncounterExclusionReason { get; set; }
        public string StatusUpdatedByUser { get; set; }
        public DateTime? StatusUpdatedDate { get; set; }
        public string AuthNumber { get; set; }
        public string ClaimStatus { get; set; }
        public string PaymentBatchId { get; set; }
        public string StandardizedRemarkCode { get; set; }
    }

    /// <summary>
    /// A reduced row with four modifier slots and a single PaidAmount in place of billed and
    /// approved amounts, and with no claim number or status.
    /// </summary>
    public class ClaimByServiceForImportExportModel
    {
        public string MemberId { get; set; }
        public string MemberName { get; set; }
        public string AuthNumber { get; set; }
        public string CPTCode { get; set; }
        public string Mod1 { get; set; }
        public string Mod2 { get; set; }
        public string Mod3 { get; set; }
        public string Mod4 { get; set; }
        public float ApprovedUnits { get; set; }
        public DateTime DateOfService { get; set; }
        public decimal PaidAmount { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
        public string PlaceOfService { get; set; }
    }

    /// <summary>
    /// Property names keep their underscores as column names; units here are an int, and the date
    /// of service is split into DOS_From and DOS_To, both required.
    /// </summary>
    public class ClaimByServicePaidExportModel
    {
        public DateTime Received_Date  { get; set; }
        public string Payables_Batch 	{ get; set; }
        public string Claim_Status 	{ get; set; }
        public string MemberName 	{ get; set; }
        public string Senior_Millage_ID 	{ get; set; }
        public string Benefit_Contract 	{ get; set; }
        public string Claim_Number 	{ get; set; }
        public int  Units 	{ get; set; }
        public DateTime DOS_From  { get; set; }
        public DateTime  DOS_To 	{ get; set; }
        public decimal Billed 	{ get; set; }
        public decimal Net 	{ get; set; }
        public string EOBs 	{ get; set; }
        public string Provider_Number 	{ get; set; }
        public string Provider_Name 	{ get; set; }
        public string BillingProvider_Name 	{ get; set; }
        public string Procedure_Code 	{ get; set; }
        public string Mod1 { get; set; }
    }

    /// <summary>
    /// Holds comparable line data under different names, with CheckIssueDate and CheckNumber for
    /// payment, plus interest payment, denial, provider type and line of business columns not
    /// present in the other rows.
    /// </summary>
    public class ClaimByServiceObreRixExportModel
    {
        public string ClaimNumber { get; set; }
        public DateTime DateOfService { get; set; }
        public string ProcessingPeriod { get; set; }
        public DateTime? CheckIssueDate { get; set; }
        public DateTime? CheckMailDate { get; set; }
        public string CheckNumber { get; set; }
        public DateTime ReceivedDate { get; set; }
        public DateTime? CleanDate { get; set; }
        public string UniqueIdentifier { get; set; }
        public string EnrolleeName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string CPTCode { get; set; }
        public string CPTDescription { get; set; }
        public float Quantity { get; set; }
        public DateTime? DateAdditionalInfo { get; set; }
        public string LineOfBusiness { get; set; }
        public decimal BillAmount { get; set; }
        public decimal AllowedAmount { get; set; }
        public decimal InterestPaidAmount { get; set; }
        public DateTime? InterestPaidDate { get; set; }
        public string InterestPaymentCheckNumber { get; set; }
        public string ClaimLineStatus { get; set; }
        public string DenialCode { get; set; }
        public string DenialDescription { get; set; }
        public string ProviderType { get; set; }
        public string ClaimSource { get; set; }
        public string FacilityName { get; set; }
        public string FacilityLocation { get; set; }
        public string BillingProviderName { get; set; }
    }
}
