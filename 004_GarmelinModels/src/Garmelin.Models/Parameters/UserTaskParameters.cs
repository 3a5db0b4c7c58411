/*
 * Carries task filters by member, users, group, type, dates and state flags, plus ordering and
 * paging, and renders them as a URL query string whose offset comes from Skip.
 */
namespace Garmelin.Models.Parameters;

public class UserTaskParameters : IPagedQueryParameters, IOrderedQueryParameters
{
    public string SearchString { get; set; }
    public string MemberId { get; set; }
    public string AssignedUserId { get; set; }
    public string CreatorUserId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string TaskTypeId { get; set; }
    public string AssignedGroupName { get; set; }
    public bool? Voided { get; set; }
    public bool? Completed { get; set; }
    public bool OverDueOnly { get; set; }
    public bool? Open { get; set; }
    public string OrderBy { get; set; }
    public int CurrentPage { get; set; } = 1;
    public int Take { get; set; }
    /// <summary>
    /// CurrentPage 2 with Take 50 skips 50 rows.
    /// </summary>
    public int Skip => (CurrentPage - 1) * Take;

    public override string ToString()
    {
        // Dates go through ToShortDateString, so their text follows the current culture's short
        // date pattern, and a null date leaves StartDate= empty. Null Voided, Completed or Open
        // also give empty values, while OverDueOnly always prints True or False. Only SearchString
        // is URL-encoded.
        return
            $"Take={Take}" +
            $"&CurrentPage={CurrentPage}" +
            $"&OrderBy={OrderBy}" +
            $"&AssignedUserId={AssignedUserId}" +
            $"&MemberId={MemberId}" +
            $"&StartDate={StartDate?.ToShortDateString()}" +
            $"&EndDate={EndDate?.ToShortDateString()}" +
            $"&SearchString={System.Web.HttpUtility.UrlEncode(SearchString)}" +
            $"&TaskTypeId={TaskTypeId}" +
            $"&Open={Open}" +
            $"&AssignedGroupName={AssignedGroupName}" +
            $"&CreatorUserId={CreatorUserId}" +
            $"&Voided={Voided}" +
            $"&Completed={Completed}" +
            $"&OverDueOnly={OverDueOnly}";
    }
}
