/*
 * Detail row for a paid claim. It holds claim identifiers, bill type and GL code, billed and
 * approved amounts, and member and billing provider. It also carries payment batch, date,
 * reference and total, the matching void fields, service dates, rendering provider, benefit
 * category and EOP text.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class ClaimsPaidDetailModel
    {
        public string ClaimId { get; set; }
        public string BillType { get; set; }
        public string GlCode { get; set; }
        public decimal BilledAmount { get; set; }
        public decimal? ApprovedAmount { get; set; }

        /// <summary>
        /// The Display attribute captions this external identifier as "Member ID".
        /// </summary>
        [Display(Name = "Member ID")]
        public string ExternalMemberId { get; set; }

        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string BillingProviderId { get; set; }
        public string BillingProvider { get; set; }
        public string PaymentBatchId { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentReference { get; set; }
        public decimal? ClaimTotalPaidAmount { get; set; }
        /// <summary>
        /// Voided is text, not a flag. The void amount, reference, date and batch after it are
        /// separate nullable members.
        /// </summary>
        public string Voided { get; set; }
        public decimal? VoidedApprovedAmount { get; set; }
        public string VoidPaymentReference { get; set; }
        public decimal? ClaimTotalVoidAmount { get; set; }
        public DateTime? VoidPaymentDate { get; set; }
        public string VoidPaymentBatchId { get; set; }
        /// <summary>
        /// Unlike the payment and void dates, the service dates are not nullable, so they always
        /// hold a value.
        /// </summary>
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string RenderingProvider { get; set; }
        public string BenefitCategory { get; set; }
        public string EOPs { get; set; }
    }
}
