/*
 * Query parameters for paging and filtering provider invoices, with a query-string form built by
 * ToString.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models
{
    public class ProviderInvoiceParameters : IPagedQueryParameters, IOrderedQueryParameters
	{
        public string BillingProviderId { get; set; }
		public bool RejectedOnly { get; set; }
		public string OrderBy { get; set; }
		public int Take { get; set; }
		public int Skip
        {
            get
            {
                // Turns a one-based page into an offset. For example, CurrentPage 3 with Take 20
                // skips 40 rows.
                return (CurrentPage - 1) * Take;
            }
        }

		public int CurrentPage { get; set; } = 1;

		public override string ToString()
		{
			return $"Take={Take}&RejectedOnly={RejectedOnly}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&BillingProviderId={BillingProviderId}";
		}
	}
}
