/*
 * Payment contract search row with a name, a default flag and a benefit plan.
 */
namespace Garmelin.Models.ViewModels
{
    public class PaymentContractSearchModel
    {
        public string Name { get; set; }
        public bool Default { get; set; }
        public BenefitPlanInfo BenefitPlan { get; set; }
    }
}
