/*
 * Builds a display row for one claim as it appears inside one payment batch, copying identity,
 * member, provider and date fields from the claim and totaling its service lines. The sign of
 * Payment depends on whether the batch is the claim's own payment batch or the batch that carries
 * its void.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Garmelin.Models.Extensions;


namespace Garmelin.Models.ViewModels
{
    public class PaymentBatchedClaim
    {
        public PaymentBatchedClaim() { }
        public PaymentBatchedClaim(Claim claim, PaymentBatchInfo paymentBatch)
        {
            Id = claim.Id;
            IdShort = claim.IdShort;
            Member = claim.Member;
            BillingProvider = claim.BillingProvider;
            // Lines without a rendering provider contribute a null name, which Distinct keeps once
            // alongside the real names.
            ProviderNames = claim.Services.Select(s => s.RenderingProvider?.Name).Distinct().ToList() ?? new List<string>();
            FromDate = claim.FromDate;
            ToDate = claim.ToDate;
            Billed = claim.Services.Sum(s => s.Charges);
            // Only approved lines count, with a missing PlanPaid taken as 0: approved lines paying
            // 50 and 30 plus a line in another status give 80.
            Approved = claim.Services.Where(s => s.Status == ClaimServiceStatus.Approved)
                                    .Sum(s => s.PlanPaid.GetValueOrDefault());
            PaymentBatch = paymentBatch;
            Status = claim.Status.GetDisplayName();
            // With Approved 80, a claim paid in this batch shows Payment 80, a claim voided in
            // this batch shows -80, and otherwise Payment stays 0 and Status gets no
            // payment-status suffix.
            if (paymentBatch.Id == claim.PaymentBatch)
            {
                Payment = Approved;
                if(claim.PaymentStatus != null){
                    Status += " (" + claim.PaymentStatus.GetDisplayName<ClaimPaymentStatus>() + ")";
                }
            }
            else if (paymentBatch.Id == claim.VoidInfo?.PaymentBatch)
            {
                Payment = -Approved;
                if(claim.VoidInfo.PaymentStatus != null){
                    Status += " (" + claim.VoidInfo.PaymentStatus.GetDisplayName<ClaimPaymentStatus>() + ")";
                }
            }
        }

        public string Id { get; set; }
        public string IdShort { get; set; }
        public MemberInfo Member { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public List<string> ProviderNames { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
        public string Status { get; set; }
        public decimal Billed { get; set; }
        public decimal Approved { get; set; }
        public PaymentBatchInfo PaymentBatch { get; set; }
        public decimal Payment { get; set; }
    }
}
