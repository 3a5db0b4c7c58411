/*
 * A Blazor dialog that edits a care plan statement's goals, interventions and the services
 * attached to each intervention. On initialization it loads the member's active enrollments, the
 * member's service authorizations and the coordinated services of each enrolled benefit plan, and
 * filters the member's contacts; these feed the service picker. Goal and intervention edits change
 * the CarePlanStatement parameter in place. Saving runs a custom Stage of Change check and then
 * the form's validators, stamps dates, and raises ChangeConfirmed. The service picker sorts an
 * intervention's stored service strings into three selection sets when it opens and writes them
 * back with a derived payer source when it closes.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;

using Garmelin.Models;
using Garmelin.Models.ViewModels;
using static Garmelin.Models.Extensions;
using Garmelin.Services;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;

using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class CarePlanStatementDialog : MComponent
{
    [Inject]
    private AuthenticationService AuthenticationService { get; set; }
    [Inject]
    private IApiService ApiService { get; set; }
    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [CascadingParameter]
    public Member Member { get; set; }
    [Parameter]
    public string MemberId { get; set; }

    [Parameter]
    public CarePlanStatement CarePlanStatement { get; set; }
    [Parameter]
    public EventCallback ChangeCanceled { get; set; }
    [Parameter]
    public EventCallback ChangeConfirmed { get; set; }

    [CascadingParameter]
    public AppUser CurrentUser { get; set; }

    [CascadingParameter]
    public Telerik.Blazor.DialogFactory Dialogs { get; set; }
    /// <summary>
    /// Stays the server's local zone until OnInitializedAsync replaces it with the current user's
    /// zone.
    /// </summary>
    private TimeZoneInfo currentUserTimeZone = TimeZoneInfo.Local;
    private List<ServiceAuthorizationSearchModel> serviceAuthorizations = new List<ServiceAuthorizationSearchModel>();
    /// <summary>
    /// The three selection sets hold display strings and are rebuilt each time the service dialog
    /// opens.
    /// </summary>
    private ObservableCollection<string> selectedCoordinatedServices = new ObservableCollection<string>();
    private ObservableCollection<string> selectedServiceContacts = new ObservableCollection<string>();
    private ObservableCollection<string> selectedServiceAuthorizations = new ObservableCollection<string>();
    private Regex serviceDisplayRegex = new Regex(@"(.+ \(.*\)) \(.*\)");
    /// <summary>
    /// Collects stored services that match none of the loaded lists. CloseServiceDialog only
    /// re-adds selected items, so these services are dropped.
    /// </summary>
    private List<string> removedServices = new List<string>();
    /// <summary>
    /// Created in OnInitializedAsync from the form's EditContext. It holds only the custom Stage of
    /// Change messages.
    /// </summary>
    private ValidationMessageStore validationMessageStore;
    private List<string> riskFactors = new List<string> {
        "Requires assistance with Activities of Daily Living (ADLs)",
        "Requires assistance with instrumental activities of daily living (IADLs)",
        "Requires assistance to remain independent",
        "Limited financial resources",
        "Limited or frail or unavailable Natural Supports",
        "Decreased health literacy",
        "At risk for social isolation",
        "Requires 24-hour supervision to live in the community",
        "Safety concerns related to cognitive decline",
        "At risk for health decline due to medical diagnoses",
        "At risk for health decline due to mental health diagnoses",
        "At risk for falls",
        "Requires a surrogate decision-maker",
        "At the risk of needing new housing options",
        "Chronic pain impacting independence",
        "Failed less restrictive settings and requires locked unit",
        "Inadequate nutrition and hydration",
        "Medication adherence concerns"
    };
    private List<EnumModel<CarePlanGoalCloseReason>> goalCloseReasons = Extensions.GetEnumModels<CarePlanGoalCloseReason>(true);
    private List<EnumModel<CarePlanGoalType>> goalTypes = Extensions.GetEnumModels<CarePlanGoalType>(true);
    private List<EnumModel<CarePlanGoalPriority>> goalPriorities = Extensions.GetEnumModels<CarePlanGoalPriority>(false);
    private List<EnumModel<CarePlanGoalReviewStatus>> goalReviewStatuses = Extensions.GetEnumModels<CarePlanGoalReviewStatus>(true);
    /// <summary>
    /// Leaves the "Unknown" entry out of the stage choices.
    /// </summary>
    private List<EnumModel<CarePlanGoalStateOfChange>> goalStatesOfChange = Extensions.GetEnumModels<CarePlanGoalStateOfChange>(false).Where(c => c.DisplayField != "Unknown").ToList();
    private List<CoordinatedServiceModel> coordinatedServices;
    private IEnumerable<Contact> serviceContacts;
    private bool riskFactorsVisible = false;
    private EditForm carePlanStatementForm;



    CarePlanGoal closingGoal { get; set; }
    /// <summary>
    /// Non-null only between OpenServiceDialog and CloseServiceDialog. It is the intervention whose
    /// services are being edited.
    /// </summary>
    CarePlanIntervention selectedIntervention;
    private async Task CloseDialog() => await ChangeCanceled.InvokeAsync();
    /// <summary>
    /// On confirmation, the statement and every still-open intervention get the same UTC close
    /// date, then the normal save path runs. Declining cancels the whole dialog, not just the
    /// prompt.
    /// </summary>
    private async Task CloseSelectedStatement()
    {
        var ok = await Dialogs.ConfirmAsync("Are you sure you want to end this statement?", "End Confirmation");
        if (ok)
        {
            // One value is reused so the statement and its interventions carry an identical
            // timestamp.
            CarePlanStatement.CloseDate = DateTime.UtcNow;
            foreach (var intervention in CarePlanStatement.Goals.SelectMany(g => g.Interventions))
            {
                if (intervention.CloseDate == null)
                {
                    intervention.CloseDate = CarePlanStatement.CloseDate;
                }
            }

            await SaveCarePlanStatement();
        }
        else
        {
            await CloseDialog();
        }
    }




    protected async override Task OnInitializedAsync()
    {
        var enrollments = await ApiService.GetListAsync<Member, Enrollment>(MemberId, null, "activeenrollments");

        // Requests up to 5000 authorizations in a single page.
        var serviceAuthorizationResults = await ApiService.SearchPagedAsync<ServiceAuthorization, ServiceAuthorizationSearchModel>(new ServiceAuthorizationSearchParameters
        {
            MemberId = MemberId,
            Take = 5000
        });
        // A null or empty result keeps the empty list from the field initializer.
        if (serviceAuthorizationResults != null && serviceAuthorizationResults.Data.Any())
        {
            serviceAuthorizations = serviceAuthorizationResults.Data.OrderBy(s => s.ProviderDisplay).ToList();
        }

        coordinatedServices = new List<CoordinatedServiceModel>();
        if (enrollments != null)
        {
            foreach (var e in enrollments)
            {
                List<CoordinatedServiceModel> list;
                // Enrollments without a benefit plan id add nothing.
                if (!string.IsNullOrEmpty(e.BenefitPlan?.Id))
                {
                    list = await ApiService.GetListAsync<BenefitPlan, CoordinatedServiceModel>(e.BenefitPlan.Id, null, "coordinatedservices");
                }
                else
                {
                    list = new List<CoordinatedServiceModel>();
                }

                coordinatedServices.AddRange(list);
            }
        }
        // Sorts once after all plans are merged. The same service offered by two plans appears
        // twice.
        coordinatedServices = coordinatedServices.OrderBy(s => s.Display).ToList();
        // A deferred LINQ query, so it is re-evaluated against Member.Contacts each time it is
        // enumerated.
        serviceContacts = Member.Contacts.Where(c => c.Active).Where(c => c.Roles.Contains("Other Provider"));

        // Guarantees a collection for the risk factor checkboxes to bind to.
        CarePlanStatement.RiskFactors ??= new ObservableCollection<string>();

        currentUserTimeZone = CurrentUser.GetTimeZoneInfo();
        StageOfChangeVisibility = SystemSettings.Configuration.StageOfChangeVisibility;
        // The form reference must already be set here. Blazor assigns @ref during rendering, which
        // can happen while the awaits above are pending.
        validationMessageStore = new ValidationMessageStore(carePlanStatementForm.EditContext);
        // Validate raises OnValidationRequested, which clears the custom store. Save therefore
        // checks custom messages before it calls Validate.
        carePlanStatementForm.EditContext.OnValidationRequested += (sender, eventArgs) => validationMessageStore.Clear();

        await base.OnInitializedAsync();
    }
    public bool StageOfChangeVisibility { get; set; }
    /// <summary>
    /// Validation runs in two stages: custom Stage of Change messages first, then the form's own
    /// validators. Dates are stamped and ChangeConfirmed is raised only when both pass.
    /// </summary>
    async Task SaveCarePlanStatement()
    {
        validationMessageStore.Clear();
        if (StageOfChangeVisibility)
        {
            foreach (var goal in CarePlanStatement.Goals)
            {
                if (goal.StateOfChange == null)
                {
                    // Keying the message to the goal object and property name attaches it to that
                    // goal's Stage of Change field.
                    var fieldIdentifier = new FieldIdentifier(goal, "StateOfChange");
                    validationMessageStore.Add(fieldIdentifier, "Stage of Change is required.");
                }
            }
        }
        carePlanStatementForm.EditContext.NotifyValidationStateChanged();
        // Returns every message in the context, not just the custom ones added above.
        var validationMessages = carePlanStatementForm.EditContext.GetValidationMessages();
        if (validationMessages.Any())
        {
            return;
        }


        if (carePlanStatementForm.EditContext.Validate())
        {
            SetGoalAndInterventionDates();
            await ChangeConfirmed.InvokeAsync();
        }
    }

    /// <summary>
    /// New goals and interventions are recognised by a CreatedDate still equal to
    /// DateTime.MinValue, the default. A goal with a close reason but no close date is closed now;
    /// an existing goal close date is kept. Any intervention with IsClosing true gets CloseDate set
    /// to now on every save, whether or not it already had one.
    /// </summary>
    private void SetGoalAndInterventionDates()
    {
        foreach (var goal in CarePlanStatement.Goals)
        {
            if (goal.CloseDate == null)
            {
                if (goal.CloseReason != null)
                {
                    goal.CloseDate = DateTime.UtcNow;
                }
            }
            if (goal.CreatedDate == DateTime.MinValue)
            {
                goal.CreatedDate = DateTime.UtcNow;
            }
            foreach (var intervention in goal.Interventions)
            {
                if (intervention.IsClosing == true)
                {
                    intervention.CloseDate = DateTime.UtcNow;
                }
                if (intervention.CreatedDate == DateTime.MinValue)
                {
                    intervention.CreatedDate = DateTime.UtcNow;
                }
            }
        }
    }
    private void AddGoal()
    {
        // The new goal gets an empty intervention collection so AddIntervention can add to it
        // right away.
        CarePlanStatement.Goals.Add(new CarePlanGoal
        {
            Interventions = new ObservableCollection<CarePlanIntervention>()
        });
    }
    private void DeleteGoal(CarePlanGoal goal)
    {
        CarePlanStatement.Goals.Remove(goal);
    }
    private void AddIntervention(CarePlanGoal goal)
    {
        goal.Interventions.Add(new CarePlanIntervention
        {
        });
    }
    private void DeleteIntervention(CarePlanGoal goal, CarePlanIntervention intervention)
    {
        goal.Interventions.Remove(intervention);
    }
    async Task OpenNotesSearch(List<string> noteIds)
    {
        // The ids go out as one comma-separated query value; for example, ids a and b give
        // notesearch?noteIds=a,b.
        await JsRuntime.InvokeVoidAsync("blazorOpen", "notesearch?noteIds=" + String.Join(',', noteIds));
    }
    private void OpenServiceDialog(CarePlanIntervention intervention)
    {
        selectedServiceAuthorizations.Clear();
        selectedCoordinatedServices.Clear();
        selectedServiceContacts.Clear();
        removedServices.Clear();

        // Matching is tried in order, and the first match wins: exact authorization display, then
        // code range display alone, then coordinated service, then contact service. A code range
        // match is replaced by the first authorization's full display, so older short strings
        // appear selected in the current format.
        foreach (var service in intervention.Services)
        {
            if (serviceAuthorizations.Any(a => a.CodeRangeProviderDisplay == service))
            {
                selectedServiceAuthorizations.Add(service);
            }
            else if (serviceAuthorizations.Any(a => a.CodeRange.Display == service))
            {
                selectedServiceAuthorizations.Add(serviceAuthorizations.First(a => a.CodeRange.Display == service).CodeRangeProviderDisplay);
            }

            else if (coordinatedServices.Any(a => a.Display == service))
            {
                selectedCoordinatedServices.Add(service);
            }
            else if (serviceContacts.Any(a => a.ProvidedServiceDisplay() == service))
            {
                selectedServiceContacts.Add(service);
            }
            else
            {
                removedServices.Add(service);
            }
        }
        // Assigned last; a non-null value marks the service dialog as open.
        selectedIntervention = intervention;
    }
    /// <summary>
    /// Rebuilds the intervention's services from the selections: authorizations first, then
    /// coordinated services, then contacts. Only the first item decides the payer source. If the
    /// first selected authorization's benefit plan is "MI Choice", the result is "Waiver Paid"; any
    /// other first item gives "Other Funding". With nothing selected, PayerSource becomes null.
    /// </summary>
    private void CloseServiceDialog()
    {
        string payerSource = null;
        selectedIntervention.Services.Clear();
        foreach (var selectedServiceAuthorization in selectedServiceAuthorizations)
        {
            var serviceAuthorization = serviceAuthorizations.Find(a => a.CodeRangeProviderDisplay == selectedServiceAuthorization);
            payerSource ??= serviceAuthorization.BenefitPlan.Name == "MI Choice" ? "Waiver Paid" : "Other Funding";
            selectedIntervention.Services.Add(serviceAuthorizations.Find(a => a.CodeRangeProviderDisplay == selectedServiceAuthorization).CodeRangeProviderDisplay);
        }
        foreach (var service in selectedCoordinatedServices)
        {
            payerSource ??= "Other Funding";
            selectedIntervention.Services.Add(service);
        }
        foreach (var service in selectedServiceContacts)
        {
            payerSource ??= "Other Funding";
            selectedIntervention.Services.Add(service);
        }
        selectedIntervention.PayerSource = payerSource;
        // Clearing the reference closes the service dialog.
        selectedIntervention = null;
    }
    /// <summary>
    /// Closing a goal defaults its reason to GoalMetAchieved, and reopening clears it. Only
    /// interventions without a close date are flagged. Their actual dates are written by
    /// SetGoalAndInterventionDates at save time.
    /// </summary>
    void ToggleGoalCloseState(CarePlanGoal goal, bool closed)
    {
        goal.CloseReason = !closed ? null : CarePlanGoalCloseReason.GoalMetAchieved;

        foreach (var intervention in goal.Interventions)
        {
            if (intervention.CloseDate == null)
            {
                intervention.IsClosing = closed;
            }
        }
    }

    /// <summary>
    /// The checkbox passes its new state as a boxed bool. Unchecking it empties the custom risk
    /// factor text.
    /// </summary>
    void HandleCustomRiskFactorCheckboxChanged(object value)
    {
        if (!(bool)value)
        {
            CarePlanStatement.CustomRiskFactor = "";
        }
    }
}
