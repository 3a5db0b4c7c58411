/*
 * Pairs member details with a total payment, as listed in ClaimMetrics' highest member payments.
 */
namespace Garmelin.Models.ViewModels
{
    public class MemberPayment
    {
        public MemberInfo Member { get; set; }
        public decimal TotalPayment { get; set; }
    }
}
