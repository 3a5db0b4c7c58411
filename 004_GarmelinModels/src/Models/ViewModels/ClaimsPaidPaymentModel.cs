/*
 * Payment-level row with reference, billing provider, sent date, and paid and void amounts, where
 * the date and amounts may be null.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class ClaimsPaidPaymentModel
    {
        public string PaymentReference { get; set; }
        public string BillingProvider { get; set; }
        public DateTime? PaymentSentDate { get; set; }
        public decimal? PaidAmount { get; set; }
        public decimal? VoidAmount { get; set; }

    }
}
