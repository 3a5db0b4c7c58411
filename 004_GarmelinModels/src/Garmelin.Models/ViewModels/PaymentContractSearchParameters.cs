/*
 * Holds the search filters and ordering for payment contracts.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class PaymentContractSearchParameters : IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public string BenefitPlanId { get; set; }
        public string OrderBy { get; set; }

        /// <summary>
        /// Only BenefitPlanId and SearchString go into the string, so OrderBy is left out.
        /// </summary>
        public override string ToString() => $"BenefitPlanId={BenefitPlanId}" + $"&SearchString={SearchString}";
    }
}
