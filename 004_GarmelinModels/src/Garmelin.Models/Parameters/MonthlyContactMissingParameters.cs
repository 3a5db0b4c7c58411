namespace Garmelin.Models.Parameters
{
    /// <summary>
    /// Represents parameters for return a paginated list of missing required monthly contacts
    /// </summary>
    public class MonthlyContactMissingParameters: IPagedQueryParameters, IOrderedQueryParameters
    {
        /// <summary>
        /// The parameter date value
        /// </summary>
        public DateTime AsOf { get; set; }
        
        /// <summary>
        /// Gets or sets current page
        /// </summary>
        public int CurrentPage { get; set; } = 1;

        /// <summary>
        /// Gets or sets the number of entries per page
        /// </summary>
        public int Take { get; set; }

        /// <summary>
        /// This uses the same 1-based paging as DiagnosisCodeParameters: CurrentPage 2 with Take 10
        /// gives Skip 10.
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
        /// "Take=25&CurrentPage=1"
        /// </example>
        public override string ToString()
        {
            // AsOf uses DateTime's default current-culture format. OrderBy and AsOf are appended
            // without URL encoding. Skip is left out because CurrentPage and Take carry the
            // paging.
            return $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&AsOf={AsOf}";
        }
    }
}
