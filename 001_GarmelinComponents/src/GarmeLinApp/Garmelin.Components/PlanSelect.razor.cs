/*
 * Lets the user pick a benefit plan from the list in the state service's settings, which is read
 * once at initialization. A row click in the search window turns the chosen plan into a new
 * BenefitPlanInfo holding only Id and Name, and hides the window. It then raises PlanChanged, for
 * two-way binding, before PlanChangedCallback.
 */
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace Garmelin.Components;

public partial class PlanSelect
{
    /// <summary>
    ///     Provides access to the State service to allow around-render updates to services
    /// </summary>
    [Inject]
    private IStateService StateService { set; get; }

    [Inject]
    private IApiService ApiService { set; get; }

    [Parameter]
    public BenefitPlanInfo Plan { set; get; }

    [Parameter]
    public EventCallback<BenefitPlanInfo> PlanChanged { set; get; }

    [Parameter]
    public EventCallback PlanChangedCallback { set; get; }

    private IEnumerable<BenefitPlan> plans;
    private bool SearchWindowVisible = false;

    protected override void OnInitialized()
    {
        // Get Plans currently available in system settings
        plans = StateService.Settings.BenefitPlanList;
    }

    private void OpenSearchWindow()
    {
        this.SearchWindowVisible = true;
    }

    private async void OnRowClickHandler(GridRowClickEventArgs args)
    {
        var plan = args.Item as BenefitPlan;

        // A new object is built, so the BenefitPlanInfo the parent passed in is replaced rather
        // than changed in place.
        Plan = new BenefitPlanInfo()
        {
            Id = plan.Id,
            Name = plan.Name
        };

        SearchWindowVisible = false;

        // PlanChanged is awaited first, so the parent's bound value is updated before
        // PlanChangedCallback runs.
        await this.PlanChanged.InvokeAsync(Plan);
        await this.PlanChangedCallback.InvokeAsync();
    }
}
