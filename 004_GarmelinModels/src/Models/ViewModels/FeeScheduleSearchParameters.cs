/*
 * Fee schedule search filter with one-based paging, 20 per page by default, plus ordering, written
 * out as a query string.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class FeeScheduleSearchParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string SearchString { get; set; }
        public string ProcedureCodeYear { get; set; }
        /// <summary>
        /// Ids is a single string passed unchanged into the query string.
        /// </summary>
        public string Ids { get; set; }
        public string OrderBy { get; set; }
        public int Take { get; set; } = 20;
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Page 3 with the default Take of 20 skips 40.
        /// </summary>
        public int Skip => (CurrentPage - 1) * Take;

        public override string ToString()
        {
            return
                $"Take={Take}&CurrentPage={CurrentPage}&SearchString={SearchString}&ProcedureCodeYear={ProcedureCodeYear}&Ids={Ids}&OrderBy={OrderBy}";
        }
    }
}
