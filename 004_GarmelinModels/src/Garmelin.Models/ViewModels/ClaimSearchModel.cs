/*
 * Flattens a claim into a search-result row: the constructor copies identity, member, provider,
 * date and status fields, sums the service lines into billed and approved totals, and projects
 * per-line provider, status, code and EOP values into sequences. The explicit cast from Claim
 * calls the same constructor. ClaimServiceApprovalStatus is computed on each read from the stored
 * line statuses, and LastNoteText and EopDescriptions are left for other code to fill.
 */
using Garmelin.Models.Search;
using System.Collections.Generic;
using System.Linq;
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class ClaimSearchModel
    {
        public ClaimSearchModel()
        {
        }

        public ClaimSearchModel(Claim claim)
        {
            Id = claim.Id;
            IdShort = claim.IdShort;

            MemberId = claim.Member?.Id;
            MemberFirstName = claim.MemberFirstName;
            MemberLastName = claim.MemberLastName;
            MemberMiddleInitial = claim.MemberMiddleInitial;

            BillingProviderId = claim.BillingProvider?.Id;
            BillingProviderName = claim.BillingProviderName;

            // These sequences are deferred LINQ queries, not copies, so each enumeration reruns
            // them against claim.Services; ids keep repeats, while ProviderNames is distinct and
            // may hold one null for lines without a provider.
            ProviderIds = claim.Services.Where(s => s.RenderingProvider?.Id != null)
                                        .Select(s => s.RenderingProvider.Id);
            ProviderNames = claim.Services.Select(s => s.RenderingProvider?.Name)?.Distinct() ?? new List<string>();

            FromDate = claim.FromDate;
            ToDate = claim.ToDate;
            ReceivedDate = claim.ReceivedDate;
            Status = claim.Status;

            // Billed counts every line; approved counts only approved lines with a missing
            // PlanPaid as 0, so charges 100 and 40 with only the first approved at 70 give 140 and
            // 70.
            BilledTotal = claim.Services.Sum(s => s.Charges);
            ApprovedTotal = claim.Services.Where(s => s.Status == ClaimServiceStatus.Approved)
                                            .Sum(s => s.PlanPaid ?? 0.0M);

            ClaimServiceStatuses = claim.Services.Select(s => s.Status);
            Codes = claim.Services.Select(ClaimExtensions.CodeRevCodeDisplay).Distinct() ?? new List<string>();
            // SelectMany flattens every line's EOP codes into one sequence before duplicates are
            // dropped.
            Eops = claim.Services.SelectMany(s => s.EopMessageCodes).Distinct() ?? new List<string>();

            // Payment and void details are kept side by side, so a voided claim carries both its
            // payment batch and status and those of its void.
            PaymentStatus = claim.PaymentStatus;
            VoidPaymentStatus = claim.VoidInfo?.PaymentStatus;

            AuthId = claim.Authorization?.Id;

            PaymentBatchId = claim.PaymentBatch;
            VoidPaymentBatchId = claim.VoidInfo?.PaymentBatch;

            ClaimType = claim.ClaimType;

            NeedsReview = claim.NeedsReview;

            ExternalMemberId = claim.Member?.ExternalMemberId;
            AuthorizationNumber = claim.Authorization?.AuthorizationNumber;
        }

        public string Id { get; set; }
        public string IdShort { get; set; }
        public ClaimStatus Status { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public DateTime ReceivedDate { get; set; }
        public string MemberId { get; set; }
        public string MemberFirstName { get; set; }
        public string MemberLastName { get; set; }
        public string MemberMiddleInitial { get; set; }
        public string ExternalMemberId { get; set; }
        public string BillingProviderId { get; set; }
        public string BillingProviderName { get; set; }
        public decimal BilledTotal { get; set; }
        public decimal ApprovedTotal { get; set; }
        [Display(Name = "ExcludeColumn")]
        public IEnumerable<ClaimServiceStatus> ClaimServiceStatuses { get; set; }
        /// <summary>
        /// Recomputed through ClaimModelExtensions.GetApprovalStatus on every read, so it follows
        /// whatever ClaimServiceStatuses currently holds.
        /// </summary>
        public string ClaimServiceApprovalStatus => ClaimModelExtensions.GetApprovalStatus(ClaimServiceStatuses);
        public string PaymentBatchId { get; set; }
        public string VoidPaymentBatchId { get; set; }
        public ClaimType? ClaimType { get; set; }
        public bool NeedsReview { get; set; }
        public IEnumerable<string> ProviderIds { get; set; }
        public IEnumerable<string> ProviderNames { get; set; }
        public IEnumerable<string> Codes { get; set; }
        public IEnumerable<string> Eops { get; set; }
        public ClaimPaymentStatus? PaymentStatus { get; set; }
        public ClaimPaymentStatus? VoidPaymentStatus { get; set; }

		// Search results and exports
		public string AuthId { get; set; }
		public string AuthorizationNumber { get; set; }
		public string LastNoteText { get; set; }
		public IEnumerable<string> EopDescriptions { get; set; }

		/// <summary>
		/// Lets callers write (ClaimSearchModel)claim, for example inside a Select, with the same
		/// result as the constructor.
		/// </summary>
		public static explicit operator ClaimSearchModel(Claim claim)
        {
            return new ClaimSearchModel(claim);
        }
    }
}
