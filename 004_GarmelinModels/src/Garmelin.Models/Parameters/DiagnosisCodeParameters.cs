using System.Text;

namespace Garmelin.Models.Parameters
{
    /// <summary>
    /// Represents parameters for filtering and ordering query results for DiagnosisCodes
    /// </summary>
    public class DiagnosisCodeParameters : IOrderedQueryParameters, IPagedQueryParameters
    {
        /// <summary>
        /// Gets or sets current page
        /// </summary>
        public int CurrentPage { get; set; } = 1;

        /// <summary>
        /// Gets or sets the number of entries per page
        /// </summary>
        public int Take { get; set; }

        /// <summary>
        /// Gets or sets a search string. Diagnosis Code and Diagnosis Description are searched.
        /// </summary>
        public string SearchString { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether only current codes should be included
        /// </summary>
        public bool Current { get; set; }

        /// <summary>
        /// CurrentPage is 1-based, so page 1 skips nothing. With CurrentPage 3 and Take 25, Skip is
        /// 50.
        /// </summary>
        public int Skip
        {
            get
            {
                return (CurrentPage - 1) * Take;
            }
        }

        /// <summary>
        /// Gets or sets a comma-separated string of properties to order by
        /// </summary>
        /// <example>
        /// <code>parameters.OrderBy = "Name, Status desc, City"</code>
        /// </example>
        public string OrderBy { get; set; }

        /// <summary>
        /// Returns the string value of the written request parameters
        /// </summary>
        /// <returns>A query string of parameters</returns>
        /// <example>
        /// "Take=25&SearchString=&OrderBy=&Current=False&CurrentPage=1"
        /// </example>
        public override string ToString()
        {
            var sb = new StringBuilder();
            sb.Append("Take=" + Take);
            // Only SearchString is URL-encoded, so spaces become "+" and "&" in user text cannot
            // split the query. A null SearchString gives an empty value.
            sb.Append("&SearchString=" + System.Web.HttpUtility.UrlEncode(SearchString));
            sb.Append("&OrderBy=" + OrderBy);
            sb.Append("&Current=" + Current);
            // Skip is not written. The receiver gets CurrentPage and Take instead.
            sb.Append("&CurrentPage=" + CurrentPage);

            return sb.ToString();
        }
    }
}
