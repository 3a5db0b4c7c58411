/*
 * Filters, paging and sort order for the monthly balance search. Skip gives the row offset, Clear
 * returns most filters to their defaults, and ToString writes all filters back as a query string.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class MonthlyBalanceSearchParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public int CurrentPage { get; set; } = 1;
        public string MemberId { get; set; }
        public string BenefitPlanId { get; set; }
        /// <summary>
        /// Defaults to true, so a new search shows only non-zero balances until turned off.
        /// </summary>
        public bool ShowNonZeroBalancesOnly { get; set; } = true;
        public bool ShowInactiveMembers { get; set; }
        public DateTime? ServiceMonth { get; set; }
        public string PaymentSourceId { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        public int Skip { get { return (CurrentPage - 1) * Take; } }

        /// <summary>
        /// Sets ShowNonZeroBalancesOnly back to true and CurrentPage back to 1. BenefitPlanId,
        /// ShowInactiveMembers and Take keep their values, so a cleared search stays on the same
        /// plan and page size.
        /// </summary>
        public void Clear()
        {
            MemberId = null;
            ShowNonZeroBalancesOnly = true;
            ServiceMonth = null;
            PaymentSourceId = null;
            OrderBy = null;
            CurrentPage = 1;
        }

        public override string ToString()
        {
            return $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&MemberId={MemberId}&BenefitPlanId={BenefitPlanId}" +
                $"&ShowNonZeroBalancesOnly={ShowNonZeroBalancesOnly}&PaymentSourceId={PaymentSourceId}" +
                $"&ServiceMonth={ServiceMonth}&ShowInactiveMembers={ShowInactiveMembers}";
        }
    }
}
