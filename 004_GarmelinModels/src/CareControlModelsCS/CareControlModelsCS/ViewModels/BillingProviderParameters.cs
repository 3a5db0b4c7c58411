/*
 * Carries the search, active-only, sort and paging values for a billing provider list query, and
 * writes them back out as a URL query string in which only SearchString is URL-encoded.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class BillingProviderParameters : 
        IPagedQueryParameters,
        IOrderedQueryParameters
    {        public string SearchString { get; set; }
        public bool ActiveOnly { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Page 3 with Take 20 gives Skip 40, and the default CurrentPage of 1 gives Skip 0.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        public override string ToString()
        {
            return $"Take={Take}" +
                $"&CurrentPage={CurrentPage}" +
                $"&OrderBy={OrderBy}" +
                $"&SearchString={System.Web.HttpUtility.UrlEncode(SearchString)}" +
                $"&ActiveOnly={ActiveOnly}";
        }
    }
}
