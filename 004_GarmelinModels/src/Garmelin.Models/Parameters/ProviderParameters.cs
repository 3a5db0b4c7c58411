/*
 * Carries provider search filters, ordering and paging options, giving the row offset through Skip
 * and a URL query string through ToString. Skip is computed on each read, so it follows later
 * changes to CurrentPage or Take.
 */
using System.Web;

namespace Garmelin.Models.Parameters;

public class ProviderParameters : IPagedQueryParameters, IOrderedQueryParameters
{
    public string SearchString { get; set; }
    public string OrderBy { get; set; }
    public ProviderStatus? Status { get; set; }
    public string BillingProviderId { get; set; }
    public CredentialStatus? CredentialStatus { get; set; }
    public string Code { get; set; }
    public string Modifier { get; set; }
    public string ModifierGroup { get; set; }
    public string County { get; set; }
    public string Language { get; set; }
    public string FriendlyServiceName { get; set; }
    public string MemberId { get; set; }
    public string BenefitPlanId { get; set; }
    /// <summary>
    /// Page 5 with Take 20 skips (5 - 1) * 20 = 80 rows.
    /// </summary>
    public int Skip => (CurrentPage - 1) * Take;
    public int CurrentPage { get; set; } = 1;
    public int Take { get; set; }

    public override string ToString()
    {
        // Status and CredentialStatus print their enum member names, or nothing when null. Only
        // SearchString is URL-encoded, so the other strings are sent exactly as set.
        return $"Take={Take}" +
               $"&CurrentPage={CurrentPage}" +
               $"&OrderBy={OrderBy}" +
               $"&Status={Status}" +
               $"&CredentialStatus={CredentialStatus}" +
               $"&SearchString={HttpUtility.UrlEncode(SearchString)}" +
               $"&Code={Code}" +
               $"&Modifier={Modifier}" +
               $"&MemberId={MemberId}" +
               $"&BenefitPlanId={BenefitPlanId}" +
               $"&BillingProviderId={BillingProviderId}" +
               $"&ModifierGroup={ModifierGroup}" +
               $"&County={County}" +
               $"&Language={Language}"+
               $"&FriendlyServiceName={FriendlyServiceName}";
    }
}
