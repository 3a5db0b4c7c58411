/*
 * Filters, paging and sort order for a message search. Skip derives the row offset from
 * CurrentPage and Take. ToString serializes every filter into a query string, URL-encoding only
 * the free-text search, and appends one key per billing provider id.
 */
using Garmelin.Common.Extensions;
using System.Web;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class MessageParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Recipient's email address.
        /// </summary>
        public string RecipientEmail { get; set; }
        /// <summary>
        /// Show unread messages only.
        /// </summary>
        public bool UnreadOnly { get; set; }
        /// <summary>
        /// Include archived messages.
        /// </summary>
        public bool IncludeArchived { get; set; }
        public string MemberId { get; set; }
        public string ServiceAuthorizationId { get; set; }
        public string MessageUserEmail { get; set; }
        public string SearchString { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public List<string> BillingProviderIds { get; set; }

        public string OrderBy { get; set; }
        public int Take { get; set; }
        /// <summary>
        /// E.g. CurrentPage 4 and Take 10 give 30; with the default CurrentPage of 1 the offset is
        /// 0.
        /// </summary>
        public int Skip { get { return (CurrentPage - 1) * Take; } }

        public override string ToString()
        {
            // Unlike the other parameter classes, Skip is written here as well. Unset dates and
            // strings come out as empty values. Only SearchString passes through UrlEncode, so
            // spaces and ampersands typed by the user stay inside its value.
            var sb = new System.Text.StringBuilder(
                $"Take={Take}&Skip={Skip}&CurrentPage={CurrentPage}&" +
                $"OrderBy={OrderBy}&RecipientEmail={RecipientEmail}&UnreadOnly={UnreadOnly}" +
                $"&IncludeArchived={IncludeArchived}&MemberId={MemberId}&ServiceAuthorizationId={ServiceAuthorizationId}&" +
                $"MessageUserEmail={MessageUserEmail}&SearchString={System.Web.HttpUtility.UrlEncode(SearchString)}&StartDate={StartDate}&EndDate={EndDate}");
            
            // A null list adds nothing, and so does an empty one.
            if (BillingProviderIds != null)
            {
                foreach (string id in BillingProviderIds)
                {
                    // Repeats the same key for each id, e.g. ["a","b"] gives
                    // "&BillingProviderIds=a&BillingProviderIds=b", the repeated-key form that
                    // model binding commonly reads back as a list.
                    sb.Append($"&BillingProviderIds={id}");
                }
            }

            return sb.ToString();
        }
    }
}
