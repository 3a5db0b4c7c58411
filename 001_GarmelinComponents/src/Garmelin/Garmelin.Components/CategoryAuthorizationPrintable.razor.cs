/*
 * Loads one authorization, its member and that member's current care team for a printable view.
 * Once all three are present, it asks the browser to print. Initialization marks loaded after the
 * fetches whatever they return. Each render afterward checks whether the print prompt is due, and
 * the printPrompted flag limits it to one prompt.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class CategoryAuthorizationPrintable : MComponent
{
    private Authorization categoryAuthorization;
    private Member member;
    private List<AppUser> currentCareTeam;

    private bool loaded;
    private bool printPrompted;

    [Parameter]
    public string AuthorizationId { get; set; }

    [Parameter]
    public string MemberId { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private IApiService ApiService { get; set; }

    [Parameter]
    public TimeZoneInfo CurrentUserTimeZone { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // With no id nothing is fetched, so the print prompt never fires, but loaded still becomes
        // true.
        if (!string.IsNullOrEmpty(AuthorizationId))
        {
            categoryAuthorization = await ApiService.GetAsync<Authorization>(AuthorizationId);

            if (categoryAuthorization != null)
            {
                member = await ApiService.GetAsync<Member>(categoryAuthorization.Member.Id);

                // Uses the first active enrollment whose benefit plan matches the authorization's
                // plan. Any null link in this chain yields null, which skips the care-team fetch.
                var careTeamIds = member?.Enrollments?.Active()?.FirstOrDefault(e => e.BenefitPlan.Id == categoryAuthorization.BenefitPlan.Id)?.CurrentCareTeam?.Select(c => c.User.Id);

                if (careTeamIds != null)
                {
                    // All ids go in a single appUserIds parameter on the byIds route.
                    currentCareTeam = await ApiService.GetListAsync<AppUser>(new Dictionary<string, object> { { "appUserIds", careTeamIds } }, "byIds");
                }
            }
        }

        // This is set whether or not any data was found, so it marks that initialization finished
        // rather than that it succeeded.
        loaded = true;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // currentCareTeam is non-null only when the earlier lookups succeeded. The flag is set
        // before the awaited call so that a render during the await cannot prompt twice.
        if (!printPrompted && categoryAuthorization != null && member != null && currentCareTeam != null)
        {
            printPrompted = true;
            await JsRuntime.InvokeVoidAsync("invokePrint", true);
        }

        await base.OnAfterRenderAsync(firstRender);
    }
}
