namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Same as MonthlyBalanceSearch except it's a grouping which doesn't convert the file in SQL.
    /// </summary>
    public class TotalMemberBalance
    {
        /// <summary>
        /// One total per payer category for a member and benefit plan. Each total defaults to 0
        /// when unset.
        /// </summary>
        public string MemberId { get; set; }
        public string BenefitPlanId { get; set; }
        public decimal MedicareATotal { get; set; }
        public decimal MedicareBTotal { get; set; }
        public decimal MedicareDTotal { get; set; }
        public decimal MedicaidTotal { get; set; }
        public decimal PrivatePayTotal { get; set; }
    }
}
