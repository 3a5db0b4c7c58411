/*
 * Defines an EOP message code with its description, claim adjustment group and reason codes, and
 * flags for pending, review and printing.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class EopMessageCode : BaseEntity
    {
        [Required]
        public string Code { get; set; }
        [Required]
        public string Description { get; set; }
        public bool Pend { get; set; }
        /// <summary>
        /// ClaimExtensions.Pend raises the claim's NeedsReview when this is true.
        /// </summary>
        public bool NeedsReview { get; set; }
        public string ClaimAdjustmentGroupCode { get; set; }
        public string ClaimAdjustmentReasonCode { get; set; }
        public string ClaimAdjustmentReasonDescription { get; set; }
        public bool SuppressPrinting { get; set; }  // hide on EOP
    }
}
