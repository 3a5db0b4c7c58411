/*
 * Carries member search filters plus ordering and paging options. Clear puts the filters back to
 * defaults before a new search, and ToString writes every property except Skip as a URL query
 * string.
 */
using System.Web;

namespace Garmelin.Models.Parameters;

public class MemberParameters : IPagedQueryParameters, IOrderedQueryParameters
{
    public string SearchString { get; set; }
    public bool? Active { get; set; }
    public string BenefitPlanId { get; set; }
    public string EnrollmentStatus { get; set; }
    public string EnrollmentCareStatus { get; set; }
    public string AssignedUserId { get; set; }
    public bool CareStatusErroredOnly { get; set; }
    public string MemberId { get; set; }
    public string Center { get; set; }
    public string OrderBy { get;  set; }
    public int CurrentPage { get; set; } = 1;
    public int Take { get; set; }
    /// <summary>
    /// Page 1 gives offset 0; page 4 with Take 10 gives (4 - 1) * 10 = 30.
    /// </summary>
    public int Skip => (CurrentPage - 1) * Take;


    public void Clear()
    {
        SearchString = null;
        // Active is reset to true, not left unset, so a cleared query still sends Active=True;
        // Take and Center are not touched here.
        Active = true;
        BenefitPlanId = null;
        EnrollmentStatus = null;
        EnrollmentCareStatus = null;
        AssignedUserId = null;
        CareStatusErroredOnly = false;
        MemberId = null;
        OrderBy = null;
        CurrentPage = 1;
    }

    public override string ToString()
    {
        // Only SearchString is URL-encoded, and other strings go in as set. A null string or a
        // null Active gives an empty value such as Active=, and bools print as True or False.
        return $"Take={Take}" +
               $"&CurrentPage={CurrentPage}" +
               $"&OrderBy={OrderBy}" +
               $"&Active={Active}" +
               $"&SearchString={HttpUtility.UrlEncode(SearchString)}" +
               $"&BenefitPlanId={BenefitPlanId}" +
               $"&EnrollmentStatus={EnrollmentStatus}" +
               $"&EnrollmentCareStatus={EnrollmentCareStatus}" +
               $"&AssignedUserId={AssignedUserId}" +
               $"&CareStatusErroredOnly={CareStatusErroredOnly}" +
               $"&MemberId={MemberId}" +
               $"&Center={Center}";;
    }
}
