/*
 * Per-claim row with bill type, benefit categories, GL code and non-nullable billed, approved and
 * paid amounts.
 */
namespace Garmelin.Models.ViewModels
{
    public class ClaimIbnrNoAuthModel
    {
        public string ClaimId { get; set; }
        public string BillType { get; set; }
        public string BenefitCategories { get; set; }
        public string GlCode { get; set; }
        public decimal BilledAmount { get; set; }
        public decimal ApprovedAmount { get; set; }
        public decimal PaidAmount { get; set; }
    }
}
