namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Used to export a summary as shown on the monthly balance page.
    /// </summary>
    public class MonthlyBalanceSummary
    {
        /// <summary>
        /// Each row is one member and benefit plan for one service month.
        /// </summary>
        public DateTime ServiceMonth { get; set; }
        public string MemberId { get; set; }
        public MemberInfo Member { get; set; }
        public bool MemberActive { get; set; }
        public string BenefitPlanId { get; set; }
        /// <summary>
        /// Medicare A and B are kept as separate totals here.
        /// </summary>
        public decimal MedicareATotal { get; set; }
        public decimal MedicareBTotal { get; set; }
        public decimal MedicareDTotal { get; set; }
        public decimal MedicaidTotal { get; set; }
        public decimal PrivatePayTotal { get; set; }
    }
}
