/*
 * Shows a modal window that compares a care plan review's snapshot with the snapshot of the most
 * recent earlier cosigned review, and lets the user sign, cosign, print or cancel. Initialization
 * works out the current snapshot: it is built from the live care plan when the review has no
 * stored snapshot, and fetched through the API service otherwise. It then picks the previous
 * review, fetches that review's snapshot and caches the user's time zone. Rendering lays out rows
 * of three columns (previous, current, status), walking statements, goals and interventions and
 * pairing them by Guid. Sign and cosign share one handler that fills the empty signature slot and
 * raises ChangeConfirmed, while Cancel raises ChangeCanceled, so the parent decides what happens
 * next.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.JSInterop;
using Garmelin.Common.Extensions;
using System.Collections.ObjectModel;

namespace Garmelin.Components;

/// <summary>
/// The window is always rendered as visible, so the parent removes this component from its markup
/// to close it, in response to either callback.
/// </summary>
public class CarePlanReviewDialog : MComponent
{
    /// <summary>
    /// Each record pairs a previous item with its current counterpart. Null on either side means
    /// the item is missing there, and the renderers read that null as "New" or "Deleted". The
    /// visibility flag travels inside the record because the render fragments are field
    /// initializers and cannot read instance state.
    /// </summary>
    private record struct CarePlanReviewStatement(CarePlanStatement PreviousStatement, CarePlanStatement CurrentStatement, bool RiskFactorsVisible);
    private record struct CarePlanReviewGoal(CarePlanGoal PreviousGoal, CarePlanGoal CurrentGoal, bool StageOfChangeVisible);
    private record struct CarePlanReviewIntevention(CarePlanIntervention PreviousIntervention, CarePlanIntervention CurrentIntervention, bool ResponsibilePartyVisible);

    /// <summary>
    /// The latest review, by Date, that was cosigned before this review's Date. It stays null when
    /// there is none, which switches rendering to the "everything is new" layout.
    /// </summary>
    private CarePlanReview previousReview;
    /// <summary>
    /// Null until OnInitializedAsync assigns it. While it is null, RenderWindowContent renders
    /// nothing.
    /// </summary>
    private CarePlanSnapshot currentSnapshot;
    /// <summary>
    /// The snapshot stored for previousReview, or null when there is no previous review. Every
    /// previous-column and status comparison depends on it.
    /// </summary>
    private CarePlanSnapshot previousSnapshot;
    /// <summary>
    /// Cached once during initialization and used to turn the UTC signing timestamps into the
    /// viewer's local time for the Signed and Cosigned fields.
    /// </summary>
    private TimeZoneInfo currentUserTimeZone;

    [CascadingParameter]
    public AppUser CurrentUser { get; set; }
    [Parameter]
    public CarePlanReview CarePlanReview { get; set; }
    [Parameter]
    public CarePlan CarePlan { get; set; }
    [Parameter]
    public EventCallback ChangeConfirmed { get; set; }
    [Parameter]
    public EventCallback ChangeCanceled { get; set; }
    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }


    [Inject]
    private IJSRuntime JsRuntime { get; set; }
    [Inject]
    private IApiService ApiService { get; set; }


    /// <summary>
    /// Copied from the system settings on initialization. Its three flags decide whether the risk
    /// factor, stage of change and responsible party fields are rendered.
    /// </summary>
    public CarePlanConfigurationOptions carePlanConfigurationOptions { get; set; }


    protected override async Task OnInitializedAsync()
    {
        // The settings are read only here, so a setting that changes while the dialog is open
        // takes effect the next time the dialog is initialized.
        carePlanConfigurationOptions = new CarePlanConfigurationOptions() { RiskFactorsVisible = SystemSettings.Configuration.RiskFactorsVisibility, StageOfChangeVisible = SystemSettings.Configuration.StageOfChangeVisibility, ResponsiblePartyVisible = SystemSettings.Configuration.ResponsiblePartyVisibility };
        // All three are reset before any await so that a reused instance never shows a comparison
        // left over from an earlier review.
        currentSnapshot = null;
        previousReview = null;
        previousSnapshot = null;
        // A review without a stored snapshot is compared against the care plan as it is now. A
        // review with a snapshot is compared against the state that was frozen when its snapshot
        // was saved.
        if (CarePlanReview.CarePlanSnapshotId == null)
        {
            // The snapshot is assembled field by field from the live care plan. Statements gets a
            // new list, but the statement objects in it are the same ones the care plan holds. A
            // new communication plan field has to be added here as well, or this view will not
            // show it.
            currentSnapshot = new CarePlanSnapshot()
            {
                Member = CarePlan.Member,
                Statements = CarePlan.Statements.ToList(),
                DaysBetweenAssessment = CarePlan.DaysBetweenAssessment,
                DaysBetweenCarePlan = CarePlan.DaysBetweenCarePlan,
                DaysBetweenContact = CarePlan.DaysBetweenContact,
                OtherPersonToCommunicateWith = CarePlan.OtherPersonToCommunicateWith,
                SecondaryCommunicationContact = CarePlan.SecondaryCommunicationContact,
                InformalSupportsCommunicationPlan = CarePlan.InformalSupportsCommunicationPlan,
                CopiesOfCarePlan = CarePlan.CopiesOfCarePlan,
                CopiesOfEmergencyPlan = CarePlan.CopiesOfEmergencyPlan,
                WhoShouldDistributePlans = CarePlan.WhoShouldDistributePlans,
                CareTeamResponsibleForMonitoring = CarePlan.CareTeamResponsibleForMonitoring,
                CareTeamResponsibleForResolvingProviderIssues = CarePlan.CareTeamResponsibleForResolvingProviderIssues,
                ChosenPlaceToLive = CarePlan.ChosenPlaceToLive,
                ChosenBy = CarePlan.ChosenBy,
                AdditionalCommunicationNeeds = CarePlan.AdditionalCommunicationNeeds,
                CommunicationNote = CarePlan.CommunicationNote,
                ScheduleVisitsWith = CarePlan.ScheduleVisitsWith,
                LifePlanning = CarePlan.LifePlanning,
                OtherPersonToCommunicateWithMethod = CarePlan.OtherPersonToCommunicateWithMethod,
                SecondaryCommunicationContactMethod = CarePlan.SecondaryCommunicationContactMethod
            };
            // The filter uses CosignedDate but the ordering uses Date. For example, reviews dated
            // 1/10 (cosigned 1/12) and 2/10 (cosigned 2/11), with this review dated 3/1, give the
            // 2/10 review. The review being signed cannot match itself here, because it has no
            // cosign date yet.
            previousReview = CarePlan.Reviews.Where(r => r.CosignedDate.HasValue).Where(r => r.CosignedDate < CarePlanReview.Date).OrderByDescending(r => r.Date).FirstOrDefault();
        }
        else
        {
            // The review already has a frozen snapshot, so its current column shows that stored
            // state and not the live care plan.
            currentSnapshot = await ApiService.GetAsync<CarePlanSnapshot>(CarePlanReview.CarePlanSnapshotId);
            // Compared with the branch above, this query also excludes the review itself, because
            // a stored review can already carry a cosign date.
            previousReview = CarePlan.Reviews.Where(r => r.CosignedDate.HasValue).Where(r => r.CosignedDate < CarePlanReview.Date).Where(r => r != CarePlanReview).OrderByDescending(r => r.Date).FirstOrDefault();
        }
        if (previousReview != null)
        {
            // The previous snapshot is fetched only after the previous review is known. If no
            // earlier cosigned review exists, the comparison falls back to showing every current
            // item as new.
            previousSnapshot = await ApiService.GetAsync<CarePlanSnapshot>(previousReview.CarePlanSnapshotId);
        }
        else
        {
            previousSnapshot = null;
        }
        // Depends on CurrentUser, the cascading value, being present by initialization time.
        currentUserTimeZone = CurrentUser.GetTimeZoneInfo();
        await base.OnInitializedAsync();
    }
    /// <summary>
    /// Only raises the callback. Hiding the window is left to the parent.
    /// </summary>
    private async Task CloseDialog()
    {
        await ChangeCanceled.InvokeAsync();
    }
    /// <summary>
    /// Serves both the Sign and the Cosign buttons. Which slot gets filled depends only on the
    /// review's state, not on which button was clicked.
    /// </summary>
    private async Task SaveCarePlanReview()
    {
        // Nothing is changed and no callback fires unless the user accepts the attestation prompt.
        if (await Dialogs.ConfirmAsync("By clicking \"OK\", I hereby attest that I have reviewed the care plan and agree.", "Review Attestation"))
        {
            // The first confirmation fills Signer. A later confirmation by a different user fills
            // Cosigner. The button rules in RenderWindowActions keep the signer from also
            // cosigning.
            if (CarePlanReview.Signer == null)
            {
                CarePlanReview.Signer = new AppUserInfo(CurrentUser);
                // Signing times are stored in UTC and converted to the viewer's zone only for
                // display.
                CarePlanReview.SignedDate = DateTime.UtcNow;
            }
            else if (CarePlanReview.Cosigner == null)
            {
                CarePlanReview.Cosigner = new AppUserInfo(CurrentUser);
                CarePlanReview.CosignedDate = DateTime.UtcNow;
            }
            // Raised after any accepted confirmation, so the parent can persist the mutated
            // CarePlanReview. This component itself saves nothing through the API service.
            await ChangeConfirmed.InvokeAsync();
        }
    }
    private async Task PrintCarePlanReview()
    {
        // Builds a relative print URL keyed by the care plan Id and the review Date. The Date is
        // interpolated with the default DateTime formatting of the current culture.
        var uri = $"print?Type=careplanreview" +
                  $"&Id={CarePlan.Id}&" +
                  $"Date={CarePlanReview.Date}";
        // Opening the page depends on a JavaScript function named blazorOpen being registered in
        // the host page.
        await JsRuntime.InvokeVoidAsync("blazorOpen", uri);
    }
    /// <summary>
    /// Callable only when previousSnapshot is non-null, which RenderWindowContent guarantees by
    /// calling it only inside that branch.
    /// </summary>
    private string FormatCommunicationPlanUpdateStatus()
    {
        // Only five communication plan fields decide the status. For example, if
        // DaysBetweenContact goes from 30 to 60 the result is "Revised", but a change in
        // CopiesOfCarePlan alone still gives "Ongoing".
        if (previousSnapshot.DaysBetweenContact == currentSnapshot.DaysBetweenContact
            && previousSnapshot.DaysBetweenAssessment == currentSnapshot.DaysBetweenAssessment
            && previousSnapshot.DaysBetweenCarePlan == currentSnapshot.DaysBetweenCarePlan
            && previousSnapshot.OtherPersonToCommunicateWith == currentSnapshot.OtherPersonToCommunicateWith
            && previousSnapshot.InformalSupportsCommunicationPlan == currentSnapshot.InformalSupportsCommunicationPlan)
        {
            return "Ongoing";
        }
        return "Revised";
    }

    /// <summary>
    /// The window is modal, cannot be dragged and fills 95% of the viewport. Its title, action
    /// buttons and body are supplied as render fragments.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikWindow>(0);
        builder.AddComponentParameter(1, "Visible", true);
        builder.AddComponentParameter(2, "Draggable", false);
        builder.AddComponentParameter(3, "Modal", true);
        builder.AddComponentParameter(4, "Height", "95%");
        builder.AddComponentParameter(5, "Width", "95%");
        builder.AddAttribute(6, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Care Plan Review")));
        builder.AddAttribute(7, "WindowActions", (RenderFragment)RenderWindowActions);
        builder.AddAttribute(8, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each action uses five sequence numbers (0 to 4, 5 to 9, and so on), so that Blazor can track
    /// each button separately across renders.
    /// </summary>
    private void RenderWindowActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<WindowAction>(0);
        builder.AddComponentParameter(1, "Icon", SvgIcon.Signature);
        builder.AddComponentParameter(2, "Title", "Sign");
        builder.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveCarePlanReview));
        // Sign is shown only while the review is unsigned and the user has write access to the
        // care plan area.
        builder.AddComponentParameter(4, "Hidden", CarePlanReview?.Signer != null || !StateService.HasPermission(SecureArea.Careplan, AccessLevel.WriteAccess));
        builder.CloseComponent();

        builder.OpenComponent<WindowAction>(5);
        builder.AddComponentParameter(6, "Icon", SvgIcon.Signature);
        builder.AddComponentParameter(7, "Title", "Cosign");
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveCarePlanReview));
        // Cosign appears only after signing, before cosigning, for users with write access, and
        // only to someone other than the signer.
        builder.AddComponentParameter(9, "Hidden", CarePlanReview?.Signer == null || CarePlanReview?.CosignedDate != null || !StateService.HasPermission(SecureArea.Careplan, AccessLevel.WriteAccess) || CarePlanReview?.Signer?.Id == CurrentUser?.Id);
        builder.CloseComponent();

        builder.OpenComponent<WindowAction>(10);
        builder.AddComponentParameter(11, "Icon", SvgIcon.Print);
        builder.AddComponentParameter(12, "Title", "Print");
        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintCarePlanReview));
        // Printing is offered only once the review is fully cosigned.
        builder.AddComponentParameter(14, "Hidden", CarePlanReview?.CosignedDate == null);
        builder.CloseComponent();

        builder.OpenComponent<WindowAction>(15);
        builder.AddComponentParameter(16, "Name", "Close");
        builder.AddComponentParameter(17, "Title", "Cancel");
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders nothing while currentSnapshot is null. Otherwise it renders the signature fields,
    /// the column headers, the comparison rows and finally the statements that have no previous
    /// counterpart.
    /// </summary>
    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        if (currentSnapshot != null)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card-body");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "row");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col");
            // The field label is always rendered, but the text is added only after the review has
            // a signer.
            AddStackedField(builder, 6, "Signed", signed =>
            {
                if (CarePlanReview.Signer != null)
                {
                    // The stored UTC time is converted to the viewer's zone, for example 14:30 UTC
                    // shown to a viewer at UTC-5 becomes "9:30 AM" on the same day.
                    signed.AddContent(0, $"{CarePlanReview.Signer?.Name}, {CarePlanReview.Signer?.Specialty} on {TimeZoneInfo.ConvertTimeFromUtc(CarePlanReview.SignedDate, currentUserTimeZone):M/d/yyyy 'at' h:mm tt}");
                }
            });
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col");
            AddStackedField(builder, 12, "Cosigned", cosigned =>
            {
                if (CarePlanReview.Cosigner != null)
                {
                    // CosignedDate is nullable. Calling .Value is reached only when a Cosigner
                    // exists, because SaveCarePlanReview sets both together.
                    cosigned.AddContent(0, $"{CarePlanReview.Cosigner?.Name}, {CarePlanReview.Cosigner?.Specialty} on {TimeZoneInfo.ConvertTimeFromUtc(CarePlanReview.CosignedDate.Value, currentUserTimeZone):M/d/yyyy 'at' h:mm tt}");
                }
            });
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(20, "<br>");
            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "row");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col card-header");
            // The left header shows the previous review's date, or a note that there is no earlier
            // plan to compare against.
            if (previousReview != null)
            {
                builder.AddContent(25, previousReview.Date.ToString("M/d/yyyy"));
            }
            else
            {
                builder.AddContent(26, "No previous care plan");
            }
            builder.CloseElement();
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "col card-header");
            // An unsigned review is headed with today's date, and a signed one with the date part
            // of its SignedDate.
            builder.AddContent(29, CarePlanReview.Signer == null ? DateTime.Today.ToString("M/d/yyyy") : CarePlanReview.SignedDate.ToString("M/d/yyyy"));
            builder.CloseElement();
            builder.AddMarkupContent(30, "<div class=\"col-1 card-header\">Status</div>");
            builder.CloseElement();

            // The comparison walk is rooted in the previous snapshot. Only items that are still
            // open there (CloseDate null) are paired, and current-only items are added afterwards.
            if (previousSnapshot != null)
            {
                // A previous statement that was already closed is not listed. Its Guid still
                // counts in the check below, so a current statement with the same Guid is listed
                // neither as paired nor as new.
                var previousStatements = previousSnapshot.Statements.Where(s => s.CloseDate == null);
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "row hover-row");
                builder.AddAttribute(42, "style", "padding-bottom: 15px;");
                builder.AddMarkupContent(43, "<hr>");
                // The two calls use sequence blocks starting at 50 and 100, and each call uses 37
                // numbers. This keeps the blocks apart and below 150, where the status column
                // starts.
                RenderCommunicationPlan(builder, 50, previousSnapshot);
                RenderCommunicationPlan(builder, 100, currentSnapshot);
                builder.OpenElement(150, "div");
                builder.AddAttribute(151, "class", "col-1");
                builder.AddContent(152, FormatCommunicationPlanUpdateStatus());
                builder.CloseElement();
                builder.CloseElement();

                // The sequence numbers inside these loops repeat on every iteration. Blazor
                // accepts repeated numbers in a loop and matches the items by their position.
                foreach (var previousStatement in previousStatements)
                {
                    // Find returns null when the statement's Guid is gone from the current
                    // snapshot, and the statement row then reports "Deleted".
                    var currentStatement = currentSnapshot.Statements.Find(s => s.Guid == previousStatement.Guid);
                    var previousGoals = previousStatement.Goals.Where(g => g.CloseDate == null);
                    builder.AddContent(160, CarePlanReviewStatementDisplay(new CarePlanReviewStatement(previousStatement, currentStatement, carePlanConfigurationOptions.RiskFactorsVisible)));
                    foreach (var previousGoal in previousGoals)
                    {
                        // When the current statement is missing, currentGoal is null too, so every
                        // goal under a deleted statement is also shown as deleted.
                        var currentGoal = currentStatement?.Goals.FirstOrDefault(g => g.Guid == previousGoal.Guid);
                        var previousInterventions = previousGoal.Interventions.Where(i => i.CloseDate == null);
                        builder.AddContent(161, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(previousGoal, currentGoal, carePlanConfigurationOptions.StageOfChangeVisible)));
                        foreach (var previousIntervention in previousInterventions)
                        {
                            var currentIntervention = currentGoal?.Interventions.FirstOrDefault(i => i.Guid == previousIntervention.Guid);
                            builder.AddContent(162, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(previousIntervention, currentIntervention, carePlanConfigurationOptions.ResponsiblePartyVisible)));
                        }
                        // After the paired interventions, any intervention of the current goal
                        // whose Guid is absent from the previous goal is listed as new. The check
                        // runs against all of the previous goal's interventions, closed ones
                        // included.
                        if (currentGoal != null)
                        {
                            foreach (var currentIntervention in currentGoal.Interventions)
                            {
                                if (!previousGoal.Interventions.Any(i => i.Guid == currentIntervention.Guid))
                                {
                                    builder.AddContent(163, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, carePlanConfigurationOptions.ResponsiblePartyVisible)));
                                }
                            }
                        }
                    }
                    // Goals added to an existing statement since the previous review are listed as
                    // new, together with all of their interventions.
                    if (currentStatement != null)
                    {
                        foreach (var currentGoal in currentStatement.Goals)
                        {
                            if (!previousStatement.Goals.Any(g => g.Guid == currentGoal.Guid))
                            {
                                builder.AddContent(164, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(null, currentGoal, carePlanConfigurationOptions.StageOfChangeVisible)));
                                foreach (var currentIntervention in currentGoal.Interventions)
                                {
                                    builder.AddContent(165, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, carePlanConfigurationOptions.ResponsiblePartyVisible)));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no previous snapshot, the left column is left empty and the communication
                // plan is marked "New".
                builder.OpenElement(200, "div");
                builder.AddAttribute(201, "class", "row");
                builder.AddMarkupContent(202, "<hr><div class=\"col\"></div>");
                RenderCommunicationPlan(builder, 210, currentSnapshot);
                builder.AddMarkupContent(260, "<div class=\"col-1\">New</div>");
                builder.CloseElement();
            }

            // This runs in both branches. Current statements whose Guid is not in the previous
            // snapshot, or all of them when there is no previous snapshot, are rendered with every
            // goal and intervention in the new-item layout.
            foreach (var currentStatement in currentSnapshot.Statements)
            {
                if (previousSnapshot == null || !previousSnapshot.Statements.Any(s => s.Guid == currentStatement.Guid))
                {
                    builder.AddContent(270, CarePlanReviewStatementDisplay(new CarePlanReviewStatement(null, currentStatement, carePlanConfigurationOptions.RiskFactorsVisible)));
                    foreach (var currentGoal in currentStatement.Goals)
                    {
                        builder.AddContent(271, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(null, currentGoal, carePlanConfigurationOptions.StageOfChangeVisible)));
                        foreach (var currentIntervention in currentGoal.Interventions)
                        {
                            builder.AddContent(272, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, carePlanConfigurationOptions.ResponsiblePartyVisible)));
                        }
                    }
                }
            }

            builder.CloseElement();
        }
    }

    /// <summary>
    /// Uses the sequence numbers from sequence to sequence + 36. Callers must leave at least that
    /// much room between calls and before the next number they use.
    /// </summary>
    private static void RenderCommunicationPlan(RenderTreeBuilder builder, int sequence, CarePlanSnapshot snapshot)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "col");
        builder.AddMarkupContent(sequence + 2, "<b>Communication Plan</b><br>Monitoring Contact Frequency: ");
        // Frequencies that are null are shown as "NA", so an unset interval reads "NA Days" and
        // not " Days".
        builder.AddContent(sequence + 3, snapshot.DaysBetweenContact?.ToString() ?? "NA");
        builder.AddMarkupContent(sequence + 4, " Days<br>Assessment Frequency: ");
        builder.AddContent(sequence + 5, snapshot.DaysBetweenAssessment?.ToString() ?? "NA");
        builder.AddMarkupContent(sequence + 6, " Days<br>Care Plan Frequency: ");
        builder.AddContent(sequence + 7, snapshot.DaysBetweenCarePlan?.ToString() ?? "NA");
        builder.AddMarkupContent(sequence + 8, " Days<br>Preferred Communication Contact / Secondary: ");
        builder.AddContent(sequence + 9, snapshot.OtherPersonToCommunicateWith);
        builder.AddContent(sequence + 10, " / ");
        builder.AddContent(sequence + 11, snapshot.SecondaryCommunicationContact);
        builder.AddMarkupContent(sequence + 12, "<br>Visits and contacts to be scheduled with: ");
        builder.AddContent(sequence + 13, snapshot.ScheduleVisitsWith);
        builder.AddMarkupContent(sequence + 14, " <br>Responsible Party for obtaining Allies agreement for assigned Care Plan task: ");
        // Enum and boolean fields go through the display name and yes/no extensions, so the
        // rendered text matches the labels used elsewhere.
        builder.AddContent(sequence + 15, snapshot.InformalSupportsCommunicationPlan.GetDisplayName());
        builder.AddMarkupContent(sequence + 16, "<br>How many copies of Care Plan / Emergency Plan: ");
        builder.AddContent(sequence + 17, snapshot.CopiesOfCarePlan);
        builder.AddContent(sequence + 18, " / ");
        builder.AddContent(sequence + 19, snapshot.CopiesOfEmergencyPlan);
        builder.AddMarkupContent(sequence + 20, "<br>Who will distribute the Care Plans and Backup plans: ");
        builder.AddContent(sequence + 21, snapshot.WhoShouldDistributePlans);
        builder.AddMarkupContent(sequence + 22, " <br>Care Team will be responsible for monitoring my Care Plan with me: ");
        builder.AddContent(sequence + 23, snapshot.CareTeamResponsibleForMonitoring.ToYesNo());
        builder.AddMarkupContent(sequence + 24, " <br>Care Team will be responsible for resolving problems with providers as necessary: ");
        builder.AddContent(sequence + 25, snapshot.CareTeamResponsibleForResolvingProviderIssues.ToYesNo());
        builder.AddMarkupContent(sequence + 26, " <br>Chosen place to live / Chosen by: ");
        builder.AddContent(sequence + 27, snapshot.ChosenPlaceToLive);
        builder.AddContent(sequence + 28, " / ");
        builder.AddContent(sequence + 29, snapshot.ChosenBy);
        builder.AddMarkupContent(sequence + 30, " <br>Life Planning: ");
        builder.AddContent(sequence + 31, snapshot.LifePlanning);
        builder.AddMarkupContent(sequence + 32, " <br>Additional Communication Needs: ");
        builder.AddContent(sequence + 33, snapshot.AdditionalCommunicationNeeds);
        builder.AddMarkupContent(sequence + 34, " <br>Note: ");
        builder.AddContent(sequence + 35, snapshot.CommunicationNote);
        builder.AddMarkupContent(sequence + 36, " <br>");
        builder.CloseElement();
    }

    /// <summary>
    /// Uses three sequence numbers (sequence to sequence + 2), so callers step by three between
    /// fields. It is static so that the field-initializer render fragments below can call it.
    /// </summary>
    private static void AddStackedField(RenderTreeBuilder builder, int sequence, string label, RenderFragment childContent)
    {
        builder.OpenComponent<StackedField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddAttribute(sequence + 2, "ChildContent", childContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// The statement row has "Deleted" or "Ended" as its only statuses and leaves the column blank
    /// otherwise. An optional second row lists risk factors for both sides.
    /// </summary>
    private RenderFragment<CarePlanReviewStatement> CarePlanReviewStatementDisplay = carePlanReviewStatement => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row");
        builder.AddMarkupContent(2, "<hr>");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col");
        builder.OpenElement(5, "b");
        builder.AddContent(6, carePlanReviewStatement.PreviousStatement?.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "col");
        builder.OpenElement(9, "b");
        builder.AddContent(10, carePlanReviewStatement.CurrentStatement?.Description);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "col-1");
        // A missing current statement takes precedence, so a closed previous statement that was
        // later deleted still shows "Deleted".
        if (carePlanReviewStatement.CurrentStatement == null)
        {
            builder.AddContent(13, "Deleted");
        }
        else if (carePlanReviewStatement.CurrentStatement.CloseDate != null)
        {
            builder.AddContent(14, "Ended");
        }
        builder.CloseElement();
        builder.CloseElement();
        if (carePlanReviewStatement.RiskFactorsVisible)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "row");
            builder.AddAttribute(22, "style", "padding-bottom:15px;");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "col");
            // The previous risk-factor field is skipped entirely for new statements, leaving the
            // left column empty.
            if (carePlanReviewStatement.PreviousStatement != null)
            {
                AddStackedField(builder, 25, "Risk Factors", content =>
                {
                    // "None" appears when the list is null or RiskFactorCount reports zero.
                    // Otherwise every listed factor is written on its own line, followed by the
                    // custom factor if one is set.
                    if (carePlanReviewStatement.PreviousStatement.RiskFactors == null || carePlanReviewStatement.PreviousStatement?.RiskFactorCount() == 0)
                    {
                        content.AddMarkupContent(0, "<span>None</span>");
                    }
                    else
                    {
                        foreach (var rf in carePlanReviewStatement.PreviousStatement.RiskFactors)
                        {
                            content.AddContent(1, rf);
                            content.AddMarkupContent(2, " <br>");
                        }
                        if (!string.IsNullOrEmpty(carePlanReviewStatement.PreviousStatement.CustomRiskFactor))
                        {
                            content.AddContent(3, carePlanReviewStatement.PreviousStatement.CustomRiskFactor);
                            content.AddMarkupContent(4, " <br>");
                        }
                    }
                });
            }
            builder.CloseElement();
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "col");
            AddStackedField(builder, 32, "Risk Factors", content =>
            {
                // The null-conditional checks send a missing current statement to "None". As a
                // result, the else branch runs only when both the statement and its RiskFactors
                // list exist.
                if (carePlanReviewStatement.CurrentStatement?.RiskFactors == null || carePlanReviewStatement.CurrentStatement?.RiskFactorCount() == 0)
                {
                    content.AddMarkupContent(0, "<span>None</span>");
                }
                else
                {
                    foreach (var rf in carePlanReviewStatement.CurrentStatement?.RiskFactors)
                    {
                        content.AddContent(1, rf);
                        content.AddMarkupContent(2, " <br>");
                    }
                    if (!string.IsNullOrEmpty(carePlanReviewStatement.CurrentStatement?.CustomRiskFactor))
                    {
                        content.AddContent(3, carePlanReviewStatement.CurrentStatement?.CustomRiskFactor);
                        content.AddMarkupContent(4, " <br>");
                    }
                }
            });
            builder.CloseElement();
            builder.AddMarkupContent(40, "<div class=\"col-1\"></div>");
            builder.CloseElement();
        }
    };

    /// <summary>
    /// The goal row shows the goal details in the previous and current columns, then a single
    /// status worked out in a fixed order of checks.
    /// </summary>
    private RenderFragment<CarePlanReviewGoal> CarePlanReviewGoalDisplay = carePlanReviewGoal => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row hover-row");
        builder.AddAttribute(2, "style", "padding-bottom:15px;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col");
        // For a new goal the previous column is rendered as an empty div, which keeps the current
        // details aligned in the middle column.
        if (carePlanReviewGoal.PreviousGoal != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col");
            AddStackedField(builder, 9, "Goal", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.Description));
            AddStackedField(builder, 12, "Evaluation Note", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.Note));
            AddStackedField(builder, 15, "Barriers", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.Barriers));
            builder.CloseElement();
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-3");
            AddStackedField(builder, 20, "Type", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.Type.GetDisplayName()));
            AddStackedField(builder, 23, "Priority", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.Priority));
            // Stage of change is added only when the setting is on, and the same flag applies to
            // both columns.
            if (carePlanReviewGoal.StageOfChangeVisible)
            {
                AddStackedField(builder, 26, "Stage of Change", content => content.AddContent(0, carePlanReviewGoal.PreviousGoal.StateOfChange.GetDisplayName()));
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "row");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "col");
        AddStackedField(builder, 36, "Goal", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.Description));
        AddStackedField(builder, 39, "Evaluation Note", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.Note));
        AddStackedField(builder, 42, "Barriers", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.Barriers));
        builder.CloseElement();
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "col-3");
        AddStackedField(builder, 47, "Type", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.Type.GetDisplayName()));
        AddStackedField(builder, 50, "Priority", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.Priority));
        if (carePlanReviewGoal.StageOfChangeVisible)
        {
            AddStackedField(builder, 53, "Stage of Change", content => content.AddContent(0, carePlanReviewGoal.CurrentGoal?.StateOfChange.GetDisplayName()));
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "col-1");
        // The checks run in order: deleted, ended (with its close reason), new, revised, ongoing.
        // Only Description decides "Revised", so a goal whose priority changed from High to Low
        // but whose text is the same still shows "Ongoing".
        if (carePlanReviewGoal.CurrentGoal == null)
        {
            builder.AddContent(62, "Deleted");
        }
        else if (carePlanReviewGoal.CurrentGoal.CloseDate != null)
        {
            builder.AddMarkupContent(63, "Ended<br>");
            builder.AddContent(64, carePlanReviewGoal.CurrentGoal.CloseReason.GetDisplayName());
        }
        else if (carePlanReviewGoal.PreviousGoal == null)
        {
            builder.AddContent(65, "New");
        }
        else if (carePlanReviewGoal.CurrentGoal.Description != carePlanReviewGoal.PreviousGoal.Description)
        {
            builder.AddContent(66, "Revised");
        }
        else
        {
            builder.AddContent(67, "Ongoing");
        }
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// The intervention row follows the goal row's layout, with a wider left padding on the current
    /// side to indent it under its goal.
    /// </summary>
    private RenderFragment<CarePlanReviewIntevention> CarePlanReviewInterventionDisplay = carePlanReviewIntervention => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row hover-row");
        builder.AddAttribute(2, "style", "padding-bottom: 15px;");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col");
        if (carePlanReviewIntervention.PreviousIntervention != null)
        {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col");
            builder.AddAttribute(9, "style", "padding-left:10px;");
            AddStackedField(builder, 10, "Intervention", content => content.AddContent(0, carePlanReviewIntervention.PreviousIntervention.Description));
            AddStackedField(builder, 13, "Services", content =>
            {
                // Services are added one after another with no separator between them.
                foreach (var service in carePlanReviewIntervention.PreviousIntervention.Services)
                {
                    content.AddContent(0, service);
                }
            });
            if (carePlanReviewIntervention.ResponsibilePartyVisible)
            {
                AddStackedField(builder, 16, "Responsible Party", content => content.AddContent(0, carePlanReviewIntervention.PreviousIntervention.ResponsibleParty));
            }
            builder.CloseElement();
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "col-3");
            AddStackedField(builder, 21, "PayerSource", content => content.AddContent(0, carePlanReviewIntervention.PreviousIntervention.PayerSource));
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "col");
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "row");
        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "col");
        builder.AddAttribute(36, "style", "padding-left:20px;");
        AddStackedField(builder, 37, "Intervention", content => content.AddContent(0, carePlanReviewIntervention.CurrentIntervention?.Description));
        AddStackedField(builder, 40, "Services", content =>
        {
            // A missing current intervention gets an empty collection, so the loop still runs and
            // adds nothing.
            foreach (var service in carePlanReviewIntervention.CurrentIntervention?.Services ?? new ObservableCollection<string>())
            {
                content.AddContent(0, service);
            }
        });
        if (carePlanReviewIntervention.ResponsibilePartyVisible)
        {
            AddStackedField(builder, 43, "Responsible Party", content => content.AddContent(0, carePlanReviewIntervention.CurrentIntervention?.ResponsibleParty));
        }
        builder.CloseElement();
        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "col-3");
        AddStackedField(builder, 48, "Payer Source", content => content.AddContent(0, carePlanReviewIntervention.CurrentIntervention?.PayerSource));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(60, "div");
        builder.AddAttribute(61, "class", "col-1");
        // This uses the same precedence as goals: deleted, ended, new, revised by Description
        // only, otherwise ongoing. Unlike goals, an ended intervention does not show a close
        // reason.
        if (carePlanReviewIntervention.CurrentIntervention == null)
        {
            builder.AddContent(62, "Deleted");
        }
        else if (carePlanReviewIntervention.CurrentIntervention.CloseDate != null)
        {
            builder.AddContent(63, "Ended");
        }
        else if (carePlanReviewIntervention.PreviousIntervention == null)
        {
            builder.AddContent(64, "New");
        }
        else if (carePlanReviewIntervention.CurrentIntervention.Description != carePlanReviewIntervention.PreviousIntervention.Description)
        {
            builder.AddContent(65, "Revised");
        }
        else
        {
            builder.AddContent(66, "Ongoing");
        }
        builder.CloseElement();
        builder.CloseElement();
    };
}
