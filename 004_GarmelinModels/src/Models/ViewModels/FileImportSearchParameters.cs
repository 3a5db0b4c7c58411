/*
 * Paging and ordering for file import searches, using a direct Skip rather than a page number.
 */
using System.Text;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class FileImportSearchParameters : IOrderedQueryParameters, IPagedQueryParameters
    {
        public int Take { get; set; }
        public int Skip { get; set; }
        public string OrderBy { get; set; }

        public override string ToString()
        {
            // Renders Take, Skip and OrderBy without URL encoding.
            return new StringBuilder($"Take={Take}&Skip={Skip}&OrderBy={OrderBy}").ToString();
        }
    }
}
