/*
 * Holds the filters, ordering and paging for an authorization search. Skip is derived from the
 * 1-based CurrentPage and Take, and ToString produces the query string.
 */
using System;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class AuthorizationSearchParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public AuthorizationStatus? AuthorizationStatus { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string MemberId { get; set; }
        public string BillingProviderId { get; set; }
        public string OrderBy { get; set; }

        public int Take { get; set; }
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// For example, CurrentPage 2 with Take 25 gives Skip 25, and the default page gives 0.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        /// <summary>
        /// Does not reset BillingProviderId.
        /// </summary>
        public void Clear()
        {
            SearchString = null;
            AuthorizationStatus = null;
            StartDate = null;
            EndDate = null;
            MemberId = null;
            OrderBy = null;
            Take = 0;
            CurrentPage = 1;
        }

        /// <summary>
        /// Sends CurrentPage but not Skip. Null values give empty values, and dates use the current
        /// culture's short date format.
        /// </summary>
        public override string ToString() =>
            $"Take={Take}&" +
            $"CurrentPage={CurrentPage}&"+
            $"OrderBy={OrderBy}&" +
            $"MemberId={MemberId}&"+
            $"SearchString={SearchString}&"+
            $"AuthorizationStatus={AuthorizationStatus}&"+
            $"StartDate={(StartDate.HasValue ? StartDate.Value.ToShortDateString() : null)}&"+
            $"EndDate={(EndDate.HasValue ? EndDate.Value.ToShortDateString() : null)}&"+
            $"BillingProviderId={BillingProviderId}";
    }
}
