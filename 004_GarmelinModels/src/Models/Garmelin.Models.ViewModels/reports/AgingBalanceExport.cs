/*
 * One aging-balance export row for a member and payer, with amounts split into age buckets. The
 * Display names supply the bucket column headers.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class AgingBalanceExport
    {
        public string Member { get; set; }
        [Display(Name = "Payer")]
        public string PaymentSource { get; set; }
        public decimal Current { get; set; }
        [Display(Name = "30 days")]
        public decimal Thirty { get; set; }
        [Display(Name = "60 days")]
        public decimal Sixty { get; set; }
        [Display(Name = "90 days")]
        public decimal Ninety { get; set; }
        [Display(Name = "120+ days")]
        public decimal OneTwentyPlus { get; set; }
        /// <summary>
        /// Stored as given, not summed from the buckets.
        /// </summary>
        public decimal Total { get; set; }
    }
}
