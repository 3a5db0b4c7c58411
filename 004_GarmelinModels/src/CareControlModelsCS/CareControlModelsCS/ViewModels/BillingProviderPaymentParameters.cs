/*
 * Holds a billing provider id plus sort and paging values, with Skip derived as (CurrentPage - 1)
 * * Take; ToString hands query string building to FormatPropertiesAsQueryString.
 */
using Garmelin.Models.ExportParams;

namespace Garmelin.Models.ViewModels
{
    public class BillingProviderPaymentParameters : Parameters.IPagedQueryParameters, Parameters.IOrderedQueryParameters
    {        public string BillingProviderId { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; }
        public int CurrentPage { get; set; } = 1;
        public int Skip => (CurrentPage - 1) * Take;

        public override string ToString()
        {
            return this.FormatPropertiesAsQueryString();
        }
    }
}
