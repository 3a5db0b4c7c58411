/*
 * Holds the search filters and paging for service authorizations, and ToString writes all of them
 * as a query string.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class ServiceAuthorizationSearchParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string MemberId { get; set; }
        public string ProviderId { get; set; }
        public string BillingProviderId { get; set; }
        public bool IncludeStopped { get; set; }
        public string OrderBy { get; set; }

        public int Take { get; set; }
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// The page number is one-based: CurrentPage 3 with Take 20 gives Skip 40, and CurrentPage
        /// 1 gives 0.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        /// <summary>
        /// Values are not URL-encoded, and an empty value still appears as "Name=".
        /// </summary>
        public override string ToString() =>
            $"Take={Take}&" +
            $"CurrentPage={CurrentPage}&" +
            $"OrderBy={OrderBy}&" +
            $"MemberId={MemberId}&" +
            $"ProviderId={ProviderId}&" +
            $"BillingProviderId={BillingProviderId}&" +
            $"IncludeStopped={IncludeStopped}";
    }
}
