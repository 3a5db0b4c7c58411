/*
 * Holds a search string with ordering and paging options for note types, turning them into a row
 * offset and a URL query string.
 */
namespace Garmelin.Models.Parameters;

public class NoteTypeParameters:IOrderedQueryParameters, IPagedQueryParameters
{
    public string SearchString { get; set; }
    public string OrderBy { get; set; }
    public int CurrentPage { get; set; } = 1;
    public int Take { get; set; }
    /// <summary>
    /// Page 2 with Take 15 skips 15 rows.
    /// </summary>
    public int Skip => (CurrentPage - 1) * Take;
    
    public override string ToString()
    {
        return $"Take={Take}" +
               $"&SearchString={System.Web.HttpUtility.UrlEncode(SearchString)}" +
               $"&OrderBy={OrderBy}" +
               $"&CurrentPage={CurrentPage}";;
    }
}
