/*
 * Document search filter that also carries paging and ordering. ToString writes all of its values
 * out as a query string.
 */
using Garmelin.Models.Parameters;
using System.Web;

namespace Garmelin.Models.ViewModels
{
    public class DocumentParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string OwnerId { get; set; }
        public string DocTypeId { get; set; }
        public string SearchString { get; set; }
        public string BillingProviderId { get; set; }
        public bool SharedWithProviderOnly { get; set; }
        /// <summary>
        /// Null means no expiry filter. In that case it renders as an empty value in the query
        /// string.
        /// </summary>
        public int? ExpiresWithinDays { get; set; }
        public string CareTeamAppUserId { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        public int Skip { get; set; }

        public override string ToString()
        {
            // Only SearchString is URL-encoded, and every other value is written as is. Skip is
            // sent directly rather than derived from a page, and the boolean renders as True or
            // False.
            return
                $"Take={Take}&Skip={Skip}&OwnerId={OwnerId}&OrderBy={OrderBy}&SearchString={HttpUtility.UrlEncode(SearchString)}" +
                $"&BillingProviderId={BillingProviderId}&SharedWithProviderOnly={SharedWithProviderOnly}&DocTypeId={DocTypeId}" +
                $"&ExpiresWithinDays={ExpiresWithinDays}&CareTeamAppUserId={CareTeamAppUserId}";
        }
    }
}
