/*
 * Loads a claim by its ClaimId when the component initializes, then fetches the claim's member,
 * subscriber and billing provider through the API service. It derives a distinct subscriber list
 * from the member's enrollments. The editing and window flags hold UI state, and ReadOnly combines
 * the hosting mode, claim status and access rights to decide whether edits are allowed. A missing
 * claim sets claimDeleted instead of loading anything related.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Text;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Common.Grid;

namespace Garmelin.Components;

public partial class ClaimView : ComponentBase
{
    [Parameter] public string ClaimId { get; set; }
    [Parameter] public bool InWindow { get; set; } = false;
    [CascadingParameter] public DialogFactory Dialogs { get; set; }
    [Inject] IJSRuntime JsRuntime { get; set; }
    [Inject] IStateService StateService { get; set; }
    [Inject] NavigationManager NavManager { get; set; }
    [Inject] IApiService ApiService { get; set; }

    private Claim claim;
    private Member member;
    private Member subscriber;
    private BillingProvider billingProvider;
    private List<MemberInfo> subscribers;

    private TelerikGrid<Claim.ClaimService> serviceGrid;

    private Claim.ClaimNote newClaimNote;

    private bool editingMember;
    private bool editingSubscriber;
    private bool editingServiceLocation;
    private bool editingPayment;
    private bool editingVoidPayment;

    private bool processingClaim;
    private bool editingDates;
    private bool showNotesWindow;
    private bool claimLoaded;
    private bool claimDeleted;
    private bool saveInProcess;
    private bool loadInProcess;
    private bool showManualProcessingWindow;

    /// <summary>
    /// True when the view is hosted in a window, the claim is denied-closed, paid or voided, or the
    /// state service reports read-only access to claims.
    /// </summary>
    private bool ReadOnly
        => InWindow || claim?.Status is ClaimStatus.DeniedClosed or ClaimStatus.Paid or ClaimStatus.Voided
            || StateService.HasReadOnly(SecureArea.Claims);
    /// <summary>
    /// Projects the member's enrollments into new objects carrying only active date, closed date
    /// and benefit plan, ordered by active date.
    /// </summary>
    private IEnumerable<MemberEnrollment> Enrollments
        => member.Enrollments
        .OrderBy(e => e.ActiveDate)
        .Select(e => new MemberEnrollment
        {
            ActiveDate = e.ActiveDate,
            ClosedDate = e.ClosedDate,
            BenefitPlan = e.BenefitPlan
        });

    protected override async Task OnInitializedAsync()
    {
        await LoadClaim();
        await base.OnInitializedAsync();
    }

    private async Task LoadClaim()
    {
        loadInProcess = true;
        claim = await ApiService.GetAsync<Claim>(ClaimId);

        if (claim == null)
        {
            claimDeleted = true;
        }
        else
        {
            // Member stays null when the claim has no member id, while subscriber and billing
            // provider below fall back to empty instances.
            member = claim.Member?.Id != null
                ? await ApiService.GetAsync<Member>(claim.Member.Id)
                : null;

            subscriber = claim.Subscriber?.Id != null
                ? await ApiService.GetAsync<Member>(claim.Subscriber.Id)
                : new Member();

            billingProvider = claim.BillingProvider?.Id != null
                ? await ApiService.GetAsync<BillingProvider>(claim.BillingProvider.Id)
                : new BillingProvider();

            // Collapses repeated subscribers using MemberInfoComparer; yields an empty list when
            // the member or its enrollments are null.
            subscribers = member?.Enrollments?
                .Select(e => e.SubscriberMember)
                .Distinct(new MemberInfoComparer())
                .ToList() ?? new List<MemberInfo>();

            loadInProcess = false;
            claimLoaded = true;
        }
    }

    /// <summary>
    /// Appends the external member id in parentheses only when the claim has a member, e.g. name
    /// plus " (A12)".
    /// </summary>
    private string FormatMemberName()
        => new StringBuilder(claim.MemberFullName())
            .AppendIf(claim.Member != null, $" ({claim.Member?.ExternalMemberId})")
            .ToString();

    /// <summary>
    /// Applies a light gray CSS class to the rendered grid cell.
    /// </summary>
    private void SetBackgroundStyle(GridCellRenderEventArgs args)
        => args.Class = "background-lightgray";
}
