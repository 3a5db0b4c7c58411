/*
 * Code-behind for a Blazor dialog that edits an authorization. It builds the selectable benefit
 * plans from the cascaded member's active enrollments and narrows the benefit categories to the
 * chosen plan. It fills in the billing provider from a provider's current assignment, checks the
 * required fields, and saves through the API service before raising DialogClosed. Changing the
 * member fetches it again and clears the plan; the change then flows through LoadBenefitPlans into
 * LoadBenefitCategories, so the plan list, selectedBenefitPlanId and the category list stay in
 * step. A Telerik grid pages the claims for a saved authorization.
 */
using Microsoft.AspNetCore.Components;
using Telerik.SvgIcons;
using Garmelin.Models;
using Garmelin.Services;
using Garmelin.Models.ViewModels;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Garmelin.Common.Extensions;

namespace Garmelin.Components
{
    public partial class AuthorizationDialog : ValidatedPage<Authorization>
    {
        [Parameter] public Authorization Authorization { get; set; }
        [Parameter] public EventCallback DialogClosed { get; set; }
        [CascadingParameter] public Member Member { get; set; }

        [Inject] private NavigationManager NavManager { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IApiService ApiService { get; set; }

        private List<BenefitPlanInfo> benefitPlans = new List<BenefitPlanInfo>();
        private string selectedBenefitPlanId;
        private List<string> benefitCategories = new List<string>();
        private Dictionary<string, AuthLockedBenefitCategory> authLockedBenefitCategories = new Dictionary<string, AuthLockedBenefitCategory>();
        private Dictionary<string, List<string>> claimUtilizedBenefitCategories = new Dictionary<string, List<string>>();
        private bool AuthorizationLocked => Authorization.Status != AuthorizationStatus.Open;

        /// <summary>
        /// The claim search starts sorted by FromDate, newest first, with 10 rows per page. The
        /// same instance is reused on every grid read, and AuthorizationId is set on it each time.
        /// </summary>
        ClaimParameters claimParameters = new ClaimParameters { OrderBy = $"{nameof(ClaimSearchModel.FromDate)},desc", Take = 10 };

        private TelerikGrid<ClaimSearchModel> claimGrid;
        private List<string> errors = new List<string>();

        protected override void OnParametersSet()
        {
            // OnParametersSet runs on every parameter update, so LoadBenefitPlans can run again
            // and reapply the single-plan default.
            if (Member != null)
                LoadBenefitPlans();
        }

        private async Task MemberChanged()
        {
            if (Authorization.Member != null)
            {
                // The cascaded Member is replaced locally by the freshly fetched record, so the
                // enrollments belong to the newly chosen member. The old member's plan is cleared
                // because it may not apply.
                Member = await ApiService.GetAsync<Member>(Authorization.Member.Id);
                Authorization.BenefitPlan = null;
                LoadBenefitPlans();
            }
        }

        private void BillingProviderChanged()
        {
            // A provider picked under the previous billing provider is dropped.
            Authorization.Provider = null;
        }

        private async Task ProviderChanged()
        {
            // The billing provider is filled in only when none is set. It takes the first
            // assignment whose date range covers today, and a null ToDate counts as still active.
            // For example, FromDate yesterday with ToDate null matches.
            if (Authorization.BillingProvider == null)
            {
                var provider = await ApiService.GetAsync<Provider>(Authorization.Provider.Id);
                var assigned = provider.BillingProviders.Where(b => b.FromDate <= DateTime.Today && (b.ToDate == null || b.ToDate >= DateTime.Today)).FirstOrDefault();
                if (assigned != null)
                    Authorization.BillingProvider = new BillingProviderInfo { Id = assigned.Id, Name = assigned.Name };
            }
        }

        private void LoadBenefitPlans()
        {
            if (Authorization.Member == null)
            {
                benefitPlans.Clear();
                return;
            }

            // With exactly one active enrollment, that plan is assigned and selected
            // automatically. With zero or several, the authorization's existing plan Id stays as
            // the selection.
            benefitPlans = Member?.Enrollments?.Active(null).Select(e => e.BenefitPlan).ToList() ?? new List<BenefitPlanInfo>();
            selectedBenefitPlanId = Authorization.BenefitPlan?.Id;
            if (benefitPlans?.Count == 1)
            {
                Authorization.BenefitPlan = benefitPlans[0];
                selectedBenefitPlanId = benefitPlans[0].Id;
            }

            LoadBenefitCategories();
        }

        private void AssignBenefitPlan(object value)
        {
            // The dropdown binds selectedBenefitPlanId, and this maps it back to the plan object.
            // The plan becomes null when no plan matches.
            Authorization.BenefitPlan = benefitPlans.FirstOrDefault(p => p.Id == selectedBenefitPlanId);
            LoadBenefitCategories();
        }

        private void LoadBenefitCategories()
        {
            if (Authorization.BenefitPlan == null)
            {
                benefitCategories.Clear();
                authLockedBenefitCategories.Clear();
                return;
            }
            // Categories are looked up in the settings plan list by selectedBenefitPlanId, not by
            // Authorization.BenefitPlan. If no settings plan matches, the previous category list
            // stays in place.
            var plan = StateService.Settings.BenefitPlanList.FirstOrDefault(p => p.Id == selectedBenefitPlanId);
            if (plan != null)
                benefitCategories = plan.BenefitCategories.Select(c => c.Name)
                                                            .OrderBy(c => c).ToList();
        }


        private void SelectAllBenefitCategories()
        {
            // ToList assigns a new list, so later changes to benefitCategories do not alter the
            // authorization's selection.
            Authorization.BenefitCategoryNames = benefitCategories.ToList();
        }

        private async Task SaveAuthorization()
        {
            // The dialog closes only when validation passes and the PUT reports success; otherwise
            // it stays open.
            if (Validate())
            {
                var response = await ApiService.PutAsync<Authorization>(Authorization);
                if (response.Success)
                {
                    await DialogClosed.InvokeAsync();
                }
            }
        }

        private bool Validate()
        {
            // Every check runs instead of stopping at the first, so errors can show all missing
            // fields at once.
            errors.Clear();

            if (Authorization.BenefitPlan == null)
                errors.Add("Benefit Plan is required");
            if (Authorization.BillingProvider == null)
                errors.Add("Billing Provider is required");
            if (Authorization.BenefitCategoryNames.Count < 1)
                errors.Add("At least one Benefit Category is required");

            if (errors.Any())
                return false;

            errors.Clear();
            return true;
        }

        private async Task Cancel()
        {
            await DialogClosed.InvokeAsync();
        }

        private async Task PrintAuthorization()
        {
            // Opens the print route through the JavaScript function blazorOpen, with the
            // authorization Id in the query string.
            await JsRuntime.InvokeVoidAsync("blazorOpen", "print?Type=categoryauthorization&Id=" + Authorization.Id);
        }

        private async Task LoadClaims(GridReadEventArgs args)
        {
            // An unsaved authorization has no Id, so no claim data is assigned to the grid.
            if (Authorization.Id.IsNotNullOrEmpty())
            {
                claimParameters.AuthorizationId = Authorization.Id;

                var result = await ApiService.SearchPagedAsync<Claim, ClaimSearchModel>(claimParameters);
                args.Data = result.Data;
                args.Total = result.TotalCount;
            }
        }
        private void OnRowClickHandler(GridRowClickEventArgs args)
        {
            // Clicking a row opens that claim's detail page.
            Select(args.Item as ClaimSearchModel);
        }

        private void Select(ClaimSearchModel claim)
        {
            NavManager.NavigateTo($"claimDetail/{claim.Id}");
        }


        private async Task ReadItems(GridReadEventArgs args)
        {
            await LoadClaims(args);
        }
    }
}
