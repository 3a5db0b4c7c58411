/*
 * Holds an authorization's estimated cost beside its approved and paid claim totals, with IBNR
 * derived from them.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class ClaimIbnrModel
    {
        [Display(Name = "Auth Number")]
        public string AuthNumber { get; set; }

        [Display(Name = "BenefitCategory")]
        public string BenefitCategoryNames { get; set; }

        public string GlCode { get; set; }
        public decimal EstimatedAuthCost { get; set; }
        public decimal ApprovedClaimTotal { get; set; }
        public decimal PaidClaimTotal { get; set; }
        /// <summary>
        /// The approved total takes no part here. An estimate of 500 with 320 paid gives 180, and
        /// paid above the estimate gives a negative result.
        /// </summary>
        public decimal IBNR => EstimatedAuthCost - PaidClaimTotal;

    }
}
