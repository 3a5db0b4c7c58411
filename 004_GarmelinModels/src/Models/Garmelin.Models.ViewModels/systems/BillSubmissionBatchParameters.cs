/*
 * Paging-only parameters for listing bill submission batches, with no sorting or filters.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class BillSubmissionBatchParameters : IPagedQueryParameters
    {
        public int CurrentPage { get; set; } = 1;
        public int Take { get; set; }
        /// <summary>
        /// E.g. CurrentPage 2 and Take 50 give 50.
        /// </summary>
        public int Skip { get { return (CurrentPage - 1) * Take; } }
        public override string ToString() => $"Take={Take}&CurrentPage={CurrentPage}";
    }
}
