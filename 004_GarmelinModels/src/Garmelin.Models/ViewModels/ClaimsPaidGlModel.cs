/*
 * Pairs a GL code with a paid amount that may be null.
 */
namespace Garmelin.Models.ViewModels
{
    public class ClaimsPaidGlModel
    {
        public string GlCode { get; set; }
        public decimal? PaidAmount { get; set; }
    }
}
