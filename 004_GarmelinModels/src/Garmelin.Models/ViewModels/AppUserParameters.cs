/*
 * Holds the filters, ordering and paging for an app user search, and ToString renders them as an
 * ampersand-joined query string.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels;

public class AppUserParameters: IOrderedQueryParameters, IPagedQueryParameters
{
    public string SearchString { get; set; }
    public bool? IsCaseManager { get; set; }
    public bool? Active { get; set; }
    public string Email { get; set; }
    public string OrderBy { get; set; }
    public int Take { get; set; }
    public int Skip { get; set; }

    /// <summary>
    /// Each value is inserted as it stands, so a null gives an empty value such as "Email=".
    /// </summary>
    public override string ToString() =>
        $"Take={Take}&" +
        $"Skip={Skip}&" +
        $"SearchString={SearchString}&" +
        $"OrderBy={OrderBy}&" +
        $"IsCaseManager={IsCaseManager}&" +
        $"Email={Email}&" +
        $"Active={Active}";
}
