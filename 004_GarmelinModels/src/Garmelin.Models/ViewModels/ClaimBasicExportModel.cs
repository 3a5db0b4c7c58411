/*
 * Flat export row for a claim. Member, billing provider, authorization, diagnoses, services and
 * codes are held as ready-made strings. Beside them sit the received, clean and service dates,
 * status, payment and void details, and billed and approved amounts. PartiallyPaid is the only
 * member computed from other members.
 */
using Garmelin.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class ClaimBasicExportModel
    {
        public string Id { get; set; }
        public string Member { get; set; }
        public string MemberId { get; set; }
        public string BillingProvider { get; set; }
        public string BillingProviderId { get; set; }
        public string BillingProviderNpi { get; set; }
        public string BillingProviderTaxonomy { get; set; }
        public string FederalTaxId { get; set; }
        public string RenderingProviders { get; set; }
        public string Authorization { get; set; }
        public string AuthBenefitPlan { get; set; }
        public string Diagnoses { get; set; }
        public int ServiceCount { get; set; }
        public string Services { get; set; }

        public DateTime ReceivedDate { get; set; }

        public DateTime? CleanDate { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }

        public string Status { get; set; }
        public bool NeedsReview { get; set; }

        /// <summary>
        /// Unlike the text members around it, this one holds the per-service statuses as a
        /// collection, and its Display attribute carries the name ExcludeColumn rather than a
        /// caption.
        /// </summary>
        [Display(Name = "ExcludeColumn")]
        public IEnumerable<ClaimServiceStatus> ClaimServiceStatuses { get; set; }
        public string ClaimServiceApprovalStatus { get; set; }
        public string EopHeaderCodes { get; set; }
        public string EopCodes { get; set; }

        public string PaymentBatch { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentReference { get; set; }
        public string PaymentStatus { get; set; }

        public decimal? AmountPaid { get; set; }
        public string VoidInfo { get; set; }
        public string Source { get; set; }
        public string SourceFileName { get; set; }
        public decimal? BilledAmount { get; set; }
        public decimal? ApprovedAmount { get; set; }

        /// <summary>
        /// True only when both amounts are present and approved is below billed. For example,
        /// approved 80 with billed 100 gives true, and approved 100 with billed 100 gives false. A
        /// null on either side gives false, because a lifted decimal comparison against null is
        /// false.
        /// </summary>
        public bool PartiallyPaid => ApprovedAmount < BilledAmount && ApprovedAmount != null && BilledAmount != null;
        public string Note { get; set; }
        public string ServiceLocation { get; set; }
        public string ProcessingBatch { get; set; }
        public string Subscriber { get; set; }

    }
}
