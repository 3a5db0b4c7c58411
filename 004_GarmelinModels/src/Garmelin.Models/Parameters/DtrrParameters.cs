/*
 * Carries search, closed-item, ordering and paging options and writes them out as a URL query
 * string, with Skip turning CurrentPage and Take into a row offset.
 */
using System.Web;

namespace Garmelin.Models.Parameters;

public class DtrrParameters: IPagedQueryParameters, IOrderedQueryParameters
{
    public string SearchString { get; set; }
    public bool IncludeClosed { get; set; }
    public string OrderBy { get; set; }
    public int CurrentPage { get; set; } = 1;
    public int Take { get; set; }
    /// <summary>
    /// With CurrentPage 3 and Take 25 this is (3 - 1) * 25 = 50 rows skipped; page 1 always gives
    /// 0.
    /// </summary>
    public int Skip => (CurrentPage - 1) * Take;


    /// <summary>
    /// Take keeps its value, so page size survives a reset.
    /// </summary>
    public void Clear()
    {
        SearchString = null;
        IncludeClosed = false;
        OrderBy = null;
        CurrentPage = 1;
    }

    public override string ToString()
    {
        return $"Take={Take}" +
               $"&CurrentPage={CurrentPage}" +
               $"&OrderBy={OrderBy}" +
               $"&IncludeClosed={IncludeClosed}" +
               $"&SearchString={HttpUtility.UrlEncode(SearchString)}";;
    }
}
