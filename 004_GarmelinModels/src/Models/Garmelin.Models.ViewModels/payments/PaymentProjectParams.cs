/*
 * Inputs for a payment projection; ServiceMonth defaults to the current day when the object is
 * created.
 */
namespace Garmelin.Models.ViewModels
{
    public class PaymentProjectParams
    {
        public string BenefitPlanId { get; set; }
        public DateTime ServiceMonth { get; set; } = DateTime.Today;
        public PaymentSourceCategory PaymentProjectionType { get; set; }
        public DateTime AccountingMonth { get; set; }
    }
}
