using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class CapitatedPaymentModel
    {
        // don't need the benefit plan id or name since that's the plan we clicked through on
        public string MemberName { get; set; } // Last, First - use for display only, so it shows What was imported in the 834

        /// <summary>
        /// The Display name gives the label "Member Id" in place of the property name.
        /// </summary>
        [Display(Name = "Member Id")]
        public string ExternalMemberId { get; set; } // external id from the 834

        public decimal Amount { get; set; }

        public DateTime ServiceDate { get; set; }

        /// <summary>
        /// AccountingDate and FileDate may be null. ServiceDate is non-nullable and holds
        /// DateTime.MinValue when unset.
        /// </summary>
        public DateTime? AccountingDate { get; set; }

        public DateTime? FileDate { get; set; }

        public string PaymentType { get; set; } // Payment or Adjustment

        public string PaymentSource { get; set; }

        public string TCN { get; set; } // for duplicate bubble

        public bool KickerPayment { get; set; } // default false

        public string Note { get; set; }
    }
}
