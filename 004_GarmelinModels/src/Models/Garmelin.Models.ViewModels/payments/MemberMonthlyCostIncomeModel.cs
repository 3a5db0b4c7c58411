/*
 * A per-member monthly row that pairs payment figures with authorization and claim totals. Every
 * value is stored except ExpectedRiskPoolPayment, which is derived from the payment and claim
 * totals for the month.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class MemberMonthlyCostIncomeModel
    {
        [Display(Name = "MemberId")]
        public string ExternalMemberId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MedicaidId { get; set; }
        public DateTime? BirthDate { get; set; }
        public string PaymentGroup { get; set; }
        public decimal PaymentGroupRate { get; set; }
        public decimal SeventySeventhPercentOfRate { get; set; }
        public decimal? ProjectedPaymenForMonth { get; set; }
        public decimal? PaymentTotalForMonth { get; set; }
        public decimal AuthTotalForMonth { get; set; }
        public decimal DifferenceBetweenAuthTotalAndSeventySeventh { get; set; }
        public decimal ClaimTotalForMonth { get; set; }
        public string CaseManager1 { get; set; }
        public string CaseManager2 { get; set; }
        public decimal AdjustmentTotalForMonth { get; set; }
        public decimal ExpectedRiskPoolPayment
        {
            get
            {
                var riskPercent = 0.045m;
                // A missing payment total counts as 0, which makes the threshold 0 and turns any
                // positive claim total into the full expected payment.
                var riskPoolThreshold = (PaymentTotalForMonth ?? 0) * 2.5m;
                // Takes 4.5% off the threshold. For a payment total of 1000 the threshold goes
                // 2500 → 2387.5, so claims of 3000 give 612.5, and claims at or under 2387.5 give
                // 0.
                riskPoolThreshold -= (riskPoolThreshold * riskPercent);
                return ClaimTotalForMonth > riskPoolThreshold ? ClaimTotalForMonth - riskPoolThreshold : 0;
            }
        }
    }
}
