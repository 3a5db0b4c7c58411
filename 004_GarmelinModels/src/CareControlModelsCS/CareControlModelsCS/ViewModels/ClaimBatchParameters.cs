/*
 * Defines query parameter objects for claim batch, claim and payment batch lists, each exposing
 * paging through Take, CurrentPage and a derived Skip, and each writing itself back out as a URL
 * query string through ToString so links can carry the current filters and page. The claim and
 * payment batch classes add Clear to return filters to their starting values. In each query string
 * only SearchString is URL-encoded, unset nullable values appear as empty pairs such as
 * StartDate=, and a status list becomes one repeated ClaimStatuses pair per entry.
 */
using Garmelin.Models.Parameters;
using Garmelin.Models.Search;
using System;
using System.Collections.Generic;
using System.Text;

namespace Garmelin.Models.ViewModels
{
    public class ClaimBatchParameters: IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public bool IncludeClosed { get; set; } = false;
        public string OrderBy { get; set; }
        public int Take { get; set; }
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Take has no initializer in this class, so until a caller sets it Take is 0 and Skip is 0
        /// on every page.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;
        public override string ToString()
        {
            // Dates go through ToShortDateString, which follows the current culture, and an unset
            // date leaves its pair empty, e.g. StartDate=&EndDate=.
            return $"Take={Take}" +
                $"&CurrentPage={CurrentPage}" +
                $"&OrderBy={OrderBy}" +
                $"&SearchString={System.Web.HttpUtility.UrlEncode(SearchString)}" +
                $"&StartDate={StartDate?.ToShortDateString()}" +
                $"&EndDate={EndDate?.ToShortDateString()}" +
                $"&IncludeClosed={IncludeClosed}";
        }
    }
    public class ClaimParameters: IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public string Modifier { get; set; }
        public List<ClaimStatus> ClaimStatuses { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string MemberId { get; set; }
        public string ClaimBatchId { get; set; }
        public string PaymentBatchId { get; set; }
        public bool ExcludeBatched { get; set; } = false;
        public bool? NeedsReview { get; set; }
        public string BillingProviderId { get; set; }
        public bool ApprovedLessThanBilled { get; set; } = false;
        public ClaimType? ClaimType { get; set; }
        public string AuthorizationId {get; set; }
        /// <summary>
        /// The nameof pieces build the string FromDate,desc, so claims sort by FromDate descending
        /// by default.
        /// </summary>
        public string OrderBy { get; set; } = nameof(Claim.FromDate) + "," + nameof(Search.SortDirection.desc);
        public int Take { get; set; } = 20;
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// With the default Take of 20, page 3 gives Skip 40.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        /// <summary>
        /// Restores the default filters and sort order, but leaves Take and AuthorizationId as they
        /// are, and sets ClaimStatuses to a new empty list rather than null.
        /// </summary>
        public void Clear()
        {
            SearchString = null;
            Modifier = null;
            ClaimStatuses = new List<ClaimStatus>();
            StartDate = null;
            EndDate = null;
            MemberId = null;
            ClaimBatchId = null;
            PaymentBatchId = null;
            ExcludeBatched = false;
            BillingProviderId = null;
            OrderBy = nameof(Claim.FromDate) + "," + nameof(Search.SortDirection.desc);
            CurrentPage = 1;
            ApprovedLessThanBilled = false;
            ClaimType = null;
            NeedsReview = null; 
        }
        public override string ToString()
        {
            // ClaimType prints its enum name through interpolation, and an unset ClaimType or
            // NeedsReview leaves an empty value.
            StringBuilder retVal = new StringBuilder(
                $"Take={Take}" +
                $"&CurrentPage={CurrentPage}" +
                $"&OrderBy={this.OrderBy}" +
                $"&SearchString={System.Web.HttpUtility.UrlEncode(this.SearchString)}" +
                $"&Modifier={this.Modifier}" +
                $"&MemberId={this.MemberId}" +
                $"&StartDate={this.StartDate?.ToShortDateString()}" +
                $"&EndDate={this.EndDate?.ToShortDateString()}" +
                $"&ClaimBatchId={this.ClaimBatchId}" +
                $"&PaymentBatchId={this.PaymentBatchId}" +
                $"&ExcludeBatched={this.ExcludeBatched}" +
                $"&BillingProviderId={this.BillingProviderId}" +
                $"&ApprovedLessThanBilled={this.ApprovedLessThanBilled}" +
                $"&ClaimType={this.ClaimType}" +
                $"&AuthorizationId={this.AuthorizationId}" +
                $"&NeedsReview={this.NeedsReview}");

            // Statuses X and Y append &ClaimStatuses=X&ClaimStatuses=Y; a null or empty list adds
            // nothing.
            if (ClaimStatuses != null)
            {
                foreach (var status in ClaimStatuses)
                {
                    retVal.Append($"&ClaimStatuses={status}");
                }
            }

            return retVal.ToString();
        }
    }
    public class PaymentBatchParameters: IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public List<ClaimStatus>? ClaimStatuses { get; set; } = null;
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string? MemberId { get; set; }
        public string? ClaimBatchId { get; set; }
        public bool ExcludeBatched { get; set; } = false;
        public string? OrderBy { get; set; }
        /// <summary>
        /// Take defaults to 1 here, so Skip is CurrentPage - 1: page 4 skips 3 records.
        /// </summary>
        public int Take { get; set; } = 1;
        public int CurrentPage { get; set; } = 1;
        public int Skip => (CurrentPage - 1) * Take;

        public void Clear()
        {
            SearchString = null;
            // The status list is emptied in place rather than replaced, so a null list stays null
            // and any other holder of the same list sees it cleared; Take is not reset.
            ClaimStatuses?.Clear();
            StartDate = null;
            EndDate = null;
            MemberId = null;
            ClaimBatchId = null;
            ExcludeBatched = false;
            OrderBy = null;
            CurrentPage = 1;
        }

        public override string ToString()
        {
            // Same layout as the claim query string but with fewer filters: no modifier, payment
            // batch, provider, type, authorization or review values.
            StringBuilder retVal = new StringBuilder(
                $"Take={Take}" +
                $"&CurrentPage={CurrentPage}" +
                $"&OrderBy={this.OrderBy}" +
                $"&SearchString={System.Web.HttpUtility.UrlEncode(this.SearchString)}" +
                $"&MemberId={this.MemberId}" +
                $"&StartDate={this.StartDate?.ToShortDateString()}" +
                $"&EndDate={this.EndDate?.ToShortDateString()}" +
                $"&ClaimBatchId={this.ClaimBatchId}" +
                $"&ExcludeBatched={this.ExcludeBatched}");

            if (ClaimStatuses != null)
            {
                foreach (var status in ClaimStatuses)
                {
                    retVal.Append($"&ClaimStatuses={status}");
                }
            }

            return retVal.ToString();
        }
    }
}
