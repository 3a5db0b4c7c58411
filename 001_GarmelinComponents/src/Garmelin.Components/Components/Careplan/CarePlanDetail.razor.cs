/*
 * Backs a Blazor component that loads a member's care plan through the API service, lets the user
 * select or create a statement or review, and saves the whole plan back with a PUT. The selection
 * fields and the two adding flags decide what SaveCarePlan appends before the PUT. After a save
 * the plan is reloaded, while a cancel fetches it again to drop local edits. Printing and note
 * search open relative URLs through the JavaScript function blazorOpen.
 */
namespace Garmelin.Components
{
    using Microsoft.AspNetCore.Components;
    using Models;
    using Models.ViewModels;
    using Services;
    using Telerik.Blazor;
    using Telerik.Blazor.Components;
    using static Garmelin.Models.Extensions;
    using Telerik.SvgIcons;
    using Microsoft.JSInterop;
    using Garmelin.Common.Extensions;
    
    public partial class CarePlanDetail : MComponent
    {
        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }

        [CascadingParameter]
        public Member Member { get; set; }

        [CascadingParameter]
        public AppUser CurrentAppUser { get; set; }


        [CascadingParameter]
        public AuthenticatedProviderUser CurrentProviderUser { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        [Parameter] 
        public bool ShowNotesLinks { get; set; } = true;

        [Parameter] 
        public bool ShowSignaturePageOnPrint { get; set; } = true;

        /// <summary>
        /// Set once initialization finishes, whether or not a plan was loaded.
        /// </summary>
        bool render;
        CarePlan carePlan;
        CarePlanStatement selectedStatement;
        CarePlanReview selectedReview;
        bool addingNewStatement;
        bool addingNewReview;
        bool showCarePlanReview;
        bool showCommunicationPlan;
        List<CarePlan> carePlanHeaderModel;

        /// <summary>
        /// False only when the newest review by Date has a null Cosigner. A null plan or an empty
        /// review list yields null, which does not match the pattern, so the result is true.
        /// </summary>
        private bool LatestReviewIsCosigned => carePlan?.Reviews.OrderByDescending(r => r.Date).FirstOrDefault() is not { Cosigner: null };

        private List<EnumModel<InformalSupportsCommunicationPlan>> informalSupportsCommunicationPlans = Extensions.GetEnumModels<InformalSupportsCommunicationPlan>(false);

        protected override async Task OnInitializedAsync()
        {
            // Without a member id no request is made and carePlan stays null.
            if (Member?.Id != null)
            {
                await LoadCarePlan();
            }

            render = true;

        }

        private async Task LoadCarePlan()
        {
            var carePlanResult = await ApiService.GetAsync<CarePlan>(new Dictionary<string, string> { { "memberId", Member.Id } });
            carePlan = carePlanResult;
            // Holds a one-item list of the same plan instance, rebuilt on each load.
            carePlanHeaderModel = new() { carePlan };
        }

        private void SelectStatement(CarePlanStatement statement)
        {
            addingNewStatement = false;
            selectedStatement = statement;
        }

        private void SelectCarePlanReview(GridRowClickEventArgs args)
        {
            // Without write permission a row click leaves the current selection unchanged.
            if (StateService.HasPermission(SecureArea.CarePlans, AccessLevel.Write))
            {
                addingNewReview = false;
                selectedReview = args.Item as CarePlanReview;
            }
        }

        private void SelectNewStatement()
        {
            addingNewStatement = true;
            // The new statement is not in the plan yet; SaveCarePlan appends it only while
            // addingNewStatement is true.
            selectedStatement = new CarePlanStatement()
            {
                Goals = [],
                CreatedDate = DateTime.UtcNow
            };
        }

        private void SelectNewCarePlanReview()
        {
            if (StateService.HasPermission(SecureArea.CarePlans, AccessLevel.Write))
            {
                addingNewReview = true;
                selectedReview = new CarePlanReview()
                {
                    Date = DateTime.UtcNow
                };
            }
        }

        private async Task SaveCarePlan()
        {
            if (addingNewStatement)
            {
                // Existing selections are not added here because they are already elements of the
                // plan's lists and were edited in place.
                carePlan.Statements.Add(selectedStatement);
            }

            if (addingNewReview)
            {
                carePlan.Reviews.Add(selectedReview);
            }

            // Selection is cleared before the PUT, so a failing request still leaves nothing
            // selected.
            addingNewStatement = false;
            addingNewReview = false;
            selectedStatement = null;
            selectedReview = null;

            await ApiService.PutAsync(carePlan);

            await LoadCarePlan();

            // Every save also closes the communication plan window.
            showCommunicationPlan = false; //hide window
        }

        private async Task CancelStatementChange()
        {
            addingNewStatement = false;
            selectedStatement = null;

            // refresh from server
            var carePlanResult = await ApiService.GetAsync<CarePlan>(new Dictionary<string, string> { { "memberId", Member.Id } });
            carePlan = carePlanResult;
        }

        private async Task CancelReviewChange()
        {
            addingNewReview = false;
            selectedReview = null;

            // refresh from server
            var carePlanResult = await ApiService.GetAsync<CarePlan>(new Dictionary<string, string> { { "memberId", Member.Id } });
            carePlan = carePlanResult;
        }

        private async Task DeleteStatement(CarePlanStatement statement)
        {
            // The statement is removed and the plan written only after confirmation. The plan is
            // not reloaded afterwards.
            var confirmed = await Dialogs.ConfirmAsync("Are you sure you want to delete this statement?", "Delete Confirmation");

            if (confirmed)
            {
                carePlan.Statements.Remove(statement);
                await ApiService.PutAsync(carePlan);
            }
        }

        private async Task PrintCarePlan()
        {
            // The boolean is interpolated as True or False, so the query string reads, for
            // example, showSignaturePageOnPrint=True.
            await JsRuntime.InvokeVoidAsync("blazorOpen", $"print?type=careplan&id={carePlan.Id}&showSignaturePageOnPrint={ShowSignaturePageOnPrint}&showPrintDialog=true");
        }

        private async Task OpenNotesSearch(List<string> noteIds)
        {
            // Ids are comma-joined, so ["a","b"] gives notesearch?noteIds=a,b, and an empty list
            // leaves the value blank.
            await JsRuntime.InvokeVoidAsync("blazorOpen", $"notesearch?noteIds=" + string.Join(',', noteIds));
        }

        private void OpenCommunicationPlanWindow()
        {
            showCommunicationPlan = true;
        }

        private async Task CloseCommunicationPlanWindow()
        {
            // Reloads before hiding so changes made in the window are shown.
            await LoadCarePlan(); //reload
            showCommunicationPlan = false;
        }

        private DateTime? GetLocalDateTimeFromUtc(DateTime utcDateTime)
        {
            // The app user's time zone takes precedence over the provider user's. The result is
            // null when neither yields one, rather than the unconverted UTC value.
            var timeZoneInfo = CurrentAppUser != null
                               ? CurrentAppUser.GetTimeZoneInfo()
                               : CurrentProviderUser?.GetTimeZoneInfo();

            return timeZoneInfo != null
                ? TimeZoneInfo.ConvertTimeFromUtc(utcDateTime, timeZoneInfo)
                : null;
        }
    }
}
