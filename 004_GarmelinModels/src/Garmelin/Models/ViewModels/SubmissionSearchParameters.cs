/*
 * Carries paging, ordering, test-inclusion and submission-id filters and renders them as a query
 * string. Unlike the other parameter classes, Skip is set directly rather than computed from a
 * page number.
 */
using Garmelin.Models.Parameters;
using System.Text;

namespace Garmelin.Models.ViewModels
{
    public class SubmissionSearchParameters : IOrderedQueryParameters, IPagedQueryParameters
    {
        public int Take { get; set; }
        public int Skip { get; set; }
        public string OrderBy { get; set; }
        public List<string> SubmissionIds { get; set; }
        public bool IncludeTest{ get; set; }

        public override string ToString()
        {
            var sb = new StringBuilder($"Take={Take}&Skip={Skip}&OrderBy={OrderBy}&IncludeTest={IncludeTest}");

            if (SubmissionIds != null)
            {
                foreach (var id in SubmissionIds)
                {
                    // The key repeats once per id: ids a and b give
                    // &SubmissionIds=a&SubmissionIds=b. A null or empty list adds nothing.
                    sb.Append($"&SubmissionIds={id}");
                }
            }

            return sb.ToString();

        }
    }
}
