/*
 * Provider id and name with a payment total, as listed in ClaimMetrics' highest provider payments.
 */
namespace Garmelin.Models.ViewModels
{
    public class ProviderPaymentMetric
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public decimal TotalPayment { get; set; }
    }
}
