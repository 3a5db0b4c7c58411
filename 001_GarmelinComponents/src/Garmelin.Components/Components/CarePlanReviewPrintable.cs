/*
 * Loads a care plan and one of its reviews, then renders a printable side-by-side comparison of
 * the plan as it stood at the previous cosigned review and as it stands at this review.
 * OnInitializedAsync fetches the plan, picks the review whose day matches ReviewDate, and resolves
 * two snapshots: the current one from the review's snapshot id or, when it has none, from the live
 * plan, and the previous one from the latest review cosigned before this review's date.
 * BuildRenderTree walks statements, goals and interventions, pairing previous and current items by
 * Guid, and hands each pair to a render fragment that draws a previous column, a current column
 * and a status column. After the first render that follows loading, OnAfterRenderAsync calls the
 * JavaScript function invokePrint once.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Garmelin.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;

namespace Garmelin.Components {
    /// <summary>
    /// Parameters arrive before OnInitializedAsync runs, so CarePlanId, ReviewDate and
    /// CurrentUserTimeZone must be set when the component is created; later changes are not re-read
    /// because loading happens only at initialization.
    /// </summary>
    public class CarePlanReviewPrintable : MComponent {
        [Parameter]
        public String CarePlanId { get; set; }
        [Parameter]
        public DateTime ReviewDate { get; set; }
        /// <summary>
        /// Used to convert the UTC signed and cosigned timestamps for display; if it is null,
        /// nothing is loaded and the component renders nothing.
        /// </summary>
        [Parameter]
        public TimeZoneInfo CurrentUserTimeZone { get; set; }

        [Inject]
        private Services.AuthenticationService AuthenticationService { get; set; }

        [Inject]
        private Services.IApiService ApiService { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// All five references are filled once by OnInitializedAsync and only read while rendering;
        /// previousReview and previousSnapshot stay null when there is no earlier cosigned review.
        /// </summary>
        private CarePlan carePlan;
        private CarePlanReview carePlanReview;
        private CarePlanReview previousReview;
        private CarePlanSnapshot currentSnapshot;
        private CarePlanSnapshot previousSnapshot;

        /// <summary>
        /// Set at the end of OnInitializedAsync even when nothing could be loaded, so it marks that
        /// initialization finished, not that data exists; BuildRenderTree still checks the loaded
        /// objects separately.
        /// </summary>
        private Boolean loaded = false;
        /// <summary>
        /// Guards the print call so it happens at most once, although OnAfterRenderAsync runs after
        /// every render.
        /// </summary>
        private Boolean printPrompted = false;

        /// <summary>
        /// Copies of configuration settings, kept in fields so BuildRenderTree can pass them into
        /// the record structs that the render fragments read.
        /// </summary>
        private Boolean riskFactorsVisible;
        private Boolean stageOfChangeVisible;
        private Boolean responsiblePartyVisible;

        /// <summary>
        /// Loading runs only when both CarePlanId and CurrentUserTimeZone are present; otherwise
        /// the data fields stay null, the settings are still read, and loaded is still set so the
        /// print step can run.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            await base.OnInitializedAsync();
            if (CarePlanId != null && CurrentUserTimeZone != null) {
                this.carePlan = await ApiService.GetAsync<CarePlan>(this.CarePlanId);
                // Only the calendar day is compared, so a ReviewDate at 15:00 matches a review
                // dated 09:00 on the same day; if several reviews share that day, the first in the
                // list wins.
                this.carePlanReview = this.carePlan.Reviews.FirstOrDefault(r => r.Date.Date == ReviewDate.Date);
                if (this.carePlanReview != null && this.carePlan != null) {
                    if (this.carePlanReview.CarePlanSnapshotId == null) {
                        // Review was done without a snapshot. This is a legacy case from before the snapshot existed.
                        // We can still show the review by constructing a snapshot from the current care plan.
                        this.currentSnapshot = new CarePlanSnapshot {
                            Member = this.carePlan.Member,
                            Statements = this.carePlan.Statements.ToList(),
                        };
                        // Example: with reviews cosigned two and five months ago and the current
                        // review dated today, both pass the filters and the descending sort on
                        // Date picks the more recent one.
                        this.previousReview = this.carePlan.Reviews // Since old reviews don't have snapshots, get the previous based on the date.
                            .Where(r => r.CosignedDate.HasValue) // Review was cosigned/signed
                            .Where(r => r.CosignedDate < this.carePlanReview.Date) // Previous review was cosigned before current review was signed
                            .OrderByDescending(r => r.Date)
                            .FirstOrDefault();
                    } else {
                        // Review was done with a snapshot. This is the normal case for reviews done after the snapshot was added.
                        // Get the snapshot from the review and put it into the currentSnapshot variable.
                        this.currentSnapshot = await ApiService.GetAsync<CarePlanSnapshot>(this.carePlanReview.CarePlanSnapshotId);
                        // Get the previous review based on the date. We can't use the snapshot IDs directly
                        // because they will always be different on reviews even with no changes.
                        this.previousReview = this.carePlan.Reviews
                            .Where(r => r.CosignedDate.HasValue) // Review was cosigned/signed
                            .Where(r => r.CosignedDate < this.carePlanReview.Date) // Previous review was cosigned before current review was signed
                            .Where(r => r != this.carePlanReview) // Previous review is not the current review
                            .OrderByDescending(r => r.Date)
                            .FirstOrDefault();
                    }

                    // Get the snapshot associated with the previous review.
                    // This could be null if there is no previous review at all,
                    // or if the previous review doesn't have a snapshot for some reason.
                    this.previousSnapshot = this.previousReview == null ? null : await ApiService.GetAsync<CarePlanSnapshot>(this.previousReview.CarePlanSnapshotId);
                }
            }

            // Read after the load block so the flags are set whether or not data was found; they
            // decide whether risk factors, stage of change and responsible party are drawn.
            riskFactorsVisible = StateService.Settings.Configuration.RiskFactorsVisibility;
            stageOfChangeVisible = StateService.Settings.Configuration.StageOfChangeVisibility;
            responsiblePartyVisible = StateService.Settings.Configuration.ResponsiblePartyVisibility;

            // Setting this last means any render that happens while the awaits above are pending
            // still sees false and neither draws content nor triggers printing.
            loaded = true;
        }

        /// <summary>
        /// Blazor calls this after every render, including renders that happened while
        /// initialization was still awaiting the API, so the loaded check defers printing until the
        /// content has been drawn.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender) {
            // This is needed to trigger the print dialog after the page has loaded.
            if (!printPrompted && loaded) {
                // Set before the await so that a render finishing while the JavaScript call is in
                // progress cannot start a second print.
                printPrompted = true;
                // Calls the page's invokePrint function with the argument true; its behaviour is
                // defined in JavaScript outside this component.
                await this.JsRuntime.InvokeVoidAsync("invokePrint", true);
            }

            await base.OnAfterRenderAsync(firstRender);
        }

        /// <summary>
        /// Nothing is drawn until the plan, the review and a current snapshot all exist;
        /// previousReview and previousSnapshot may be null, which changes the header text and skips
        /// the comparison loop.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder) {
            if (loaded && this.carePlan != null && this.carePlanReview != null && this.currentSnapshot != null) {
                // The integer passed to each builder call is a fixed sequence number that Blazor's
                // diffing uses to match output between renders, so each call site keeps its own
                // constant even inside loops.
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "card");

                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "card-header");
                __builder.AddMarkupContent(4, "Care Plan Review for ");
                __builder.AddContent(5, this.carePlan.Member.FormatFullNameLastFirstId());
                __builder.CloseElement();

                __builder.OpenElement(7, "div");
                __builder.AddAttribute(8, "class", "card-body");

                __builder.OpenElement(9, "div");
                __builder.AddAttribute(10, "class", "row");

                __builder.OpenElement(11, "div");
                __builder.AddAttribute(12, "class", "col");
                // The Signed and Cosigned cells stay empty when the review has no signer or
                // cosigner, leaving just the labels.
                __builder.OpenComponent<StackedField>(13);
                __builder.AddComponentParameter(14, "Label", "Signed");
                __builder.AddAttribute(15, "ChildContent", (RenderFragment)(__builder2 => {
                    if (this.carePlanReview.Signer != null) {
                        // The UTC time is shifted into the user's zone before formatting, so a UTC
                        // 18:30 in a zone five hours behind shows as 1:30 PM.
                        __builder2.AddContent(16, $"{this.carePlanReview.Signer.Name}, {this.carePlanReview.Signer.Specialty} on {TimeZoneInfo.ConvertTimeFromUtc(this.carePlanReview.SignedDate, CurrentUserTimeZone):M/d/yyyy 'at' h:mm tt}");
                    }
                }));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.OpenElement(18, "div");
                __builder.AddAttribute(19, "class", "col");
                __builder.OpenComponent<StackedField>(20);
                __builder.AddComponentParameter(21, "Label", "Cosigned");
                __builder.AddAttribute(22, "ChildContent", (RenderFragment)(__builder2 => {
                    if (this.carePlanReview.Cosigner != null) {
                        __builder2.AddContent(23, $"{this.carePlanReview.Cosigner.Name}, {this.carePlanReview.Cosigner.Specialty} on {TimeZoneInfo.ConvertTimeFromUtc(this.carePlanReview.CosignedDate.Value, CurrentUserTimeZone):M/d/yyyy 'at' h:mm tt}");
                    }
                }));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.CloseElement();

                __builder.AddMarkupContent(24, "<br>");

                __builder.OpenElement(25, "div");
                __builder.AddAttribute(26, "class", "row");

                __builder.OpenElement(27, "div");
                __builder.AddAttribute(28, "class", "col card-header");
                // Left column heading: the previous review's date, or a note when no earlier
                // cosigned review exists.
                if (this.previousReview != null) {
                    __builder.AddContent(29, this.previousReview.Date.ToString("M/d/yyyy"));
                } else {
                    __builder.AddMarkupContent(30, "No previous care plan\n");
                }
                __builder.CloseElement();

                __builder.OpenElement(32, "div");
                __builder.AddAttribute(33, "class", "col card-header");
                // Right column heading: the review's own date once it is cosigned, otherwise the
                // date the page is printed.
                __builder.AddContent(34, this.carePlanReview.CosignedDate.HasValue
                    ? this.carePlanReview.Date.ToString("M/d/yyyy")
                    : DateTime.Today.ToString("M/d/yyyy"));
                __builder.CloseElement();

                __builder.AddMarkupContent(36, "<div class=\"col-1 card-header\">Status</div>");

                __builder.CloseElement();

                // Items that existed in the previous snapshot are drawn first, in
                // previous-snapshot order, each followed by its children; items that appear only
                // in the current snapshot are drawn after their matched parent or, for whole
                // statements, in the loop further down.
                if (this.previousSnapshot != null) {
                    // Statements already closed in the previous snapshot are left out, so only
                    // items that were open at the last review are compared.
                    foreach (var previousStatement in this.previousSnapshot.Statements.Where(s => !s.CloseDate.HasValue)) {
                        // Find returns null when the statement is absent from the current
                        // snapshot, and the fragment then marks it Deleted; the null-conditional
                        // calls below carry that null down to goals and interventions.
                        var currentStatement = this.currentSnapshot.Statements.Find(s => s.Guid == previousStatement.Guid);
                        __builder.AddContent(37, CarePlanReviewStatementDisplay(new CarePlanReviewStatement(previousStatement, currentStatement, riskFactorsVisible)));

                        // Previous goals that were already closed are skipped; a missing current
                        // goal makes its interventions match nothing, so they show as Deleted.
                        foreach (var previousGoal in previousStatement.Goals.Where(g => !g.CloseDate.HasValue)) {
                            var currentGoal = currentStatement?.Goals.FirstOrDefault(g => g.Guid == previousGoal.Guid);
                            __builder.AddContent(38, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(previousGoal, currentGoal, stageOfChangeVisible)));

                            foreach (var previousIntervention in previousGoal.Interventions.Where(i => !i.CloseDate.HasValue)) {
                                var currentIntervention = currentGoal?.Interventions.FirstOrDefault(i => i.Guid == previousIntervention.Guid);
                                __builder.AddContent(39, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(previousIntervention, currentIntervention, responsiblePartyVisible)));
                            }

                            // Current interventions whose Guid appears nowhere among the previous
                            // goal's interventions, closed ones included, are drawn as new with an
                            // empty left column. An intervention that was already closed in the
                            // previous snapshot therefore appears in neither loop.
                            if (currentGoal != null) {
                                foreach (var currentIntervention in currentGoal.Interventions) {
                                    if (!previousGoal.Interventions.Any(i => i.Guid == currentIntervention.Guid)) {
                                        __builder.AddContent(40, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, responsiblePartyVisible)));
                                    }
                                }
                            }
                        }

                        // Goals added to a surviving statement since the previous review are drawn
                        // with every one of their interventions, all with an empty left column.
                        if (currentStatement != null) {
                            foreach (var currentGoal in currentStatement.Goals) {
                                if (!previousStatement.Goals.Any(g => g.Guid == currentGoal.Guid)) {
                                    __builder.AddContent(41, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(null, currentGoal, stageOfChangeVisible)));
                                    foreach (var currentIntervention in currentGoal.Interventions) {
                                        __builder.AddContent(42, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, responsiblePartyVisible)));
                                    }
                                }
                            }
                        }
                    }
                }

                // Statements present only in the current snapshot, or every statement when there
                // is no previous snapshot, are drawn in full with their goals and interventions.
                // This loop does not skip closed items, so a statement closed in the current
                // snapshot still appears and is marked Ended.
                foreach (var currentStatement in this.currentSnapshot.Statements) {
                    if (this.previousSnapshot == null || !this.previousSnapshot.Statements.Any(s => s.Guid == currentStatement.Guid)) {
                        __builder.AddContent(43, CarePlanReviewStatementDisplay(new CarePlanReviewStatement(null, currentStatement, riskFactorsVisible)));
                        foreach (var currentGoal in currentStatement.Goals) {
                            __builder.AddContent(44, CarePlanReviewGoalDisplay(new CarePlanReviewGoal(null, currentGoal, stageOfChangeVisible)));
                            foreach (var currentIntervention in currentGoal.Interventions) {
                                __builder.AddContent(45, CarePlanReviewInterventionDisplay(new CarePlanReviewIntevention(null, currentIntervention, responsiblePartyVisible)));
                            }
                        }
                    }
                }

                __builder.CloseElement();
                __builder.CloseElement();
            }
        }

        /// <summary>
        /// Instance field initializers cannot use instance members, so this fragment cannot read
        /// the visibility fields directly; the flag travels inside the record struct argument
        /// instead.
        /// </summary>
        private RenderFragment<CarePlanReviewStatement> CarePlanReviewStatementDisplay = carePlanReviewStatement =>
            __builder => {
                __builder.OpenElement(46, "div");
                __builder.AddAttribute(47, "class", "row");
                __builder.AddMarkupContent(48, "<hr>");

                __builder.OpenElement(49, "div");
                __builder.AddAttribute(50, "class", "col");
                __builder.OpenElement(51, "b");
                // Either description may be null: the previous one for new statements, the current
                // one for deleted statements, which leaves that column empty.
                __builder.AddContent(52, carePlanReviewStatement.PreviousStatement?.Description);
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(54, "div");
                __builder.AddAttribute(55, "class", "col");
                __builder.OpenElement(56, "b");
                __builder.AddContent(57, carePlanReviewStatement.CurrentStatement?.Description);
                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(59, "div");
                __builder.AddAttribute(60, "class", "col-1");
                // Statements get only Deleted or Ended status; unlike goals and interventions they
                // are never labelled New, Revised or Ongoing.
                if (carePlanReviewStatement.CurrentStatement == null) {
                    __builder.AddMarkupContent(61, "Deleted\n");
                } else if (carePlanReviewStatement.CurrentStatement.CloseDate.HasValue) {
                    __builder.AddMarkupContent(62, "Ended\n");
                }
                __builder.CloseElement();

                __builder.CloseElement();

                // The risk factor row is drawn only when risk factors are visible in the
                // configuration; the trailing empty col-1 keeps it lined up with the status column
                // above.
                if (carePlanReviewStatement.RiskFactorsVisible) {
                    __builder.OpenElement(63, "div");
                    __builder.AddAttribute(64, "class", "row");
                    __builder.AddAttribute(65, "style", "padding-bottom:15px;");

                    __builder.OpenElement(66, "div");
                    __builder.AddAttribute(67, "class", "col");
                    // The previous column is left empty for new statements, while the current
                    // column below always draws its label and falls back to None.
                    if (carePlanReviewStatement.PreviousStatement != null) {
                        __builder.OpenComponent<StackedField>(68);
                        __builder.AddComponentParameter(69, "Label", "Risk Factors");
                        __builder.AddAttribute(70, "ChildContent", (RenderFragment)(__builder2 => {
                            // None is shown when the list is null or its RiskFactorCount() is
                            // zero; otherwise each listed factor goes on its own line and a
                            // non-empty custom factor is added after them.
                            if (carePlanReviewStatement.PreviousStatement.RiskFactors == null || carePlanReviewStatement.PreviousStatement?.RiskFactorCount() == 0) {
                                __builder2.AddMarkupContent(71, "<span>None</span>");
                            } else {
                                foreach (var riskFactor in carePlanReviewStatement.PreviousStatement.RiskFactors) {
                                    __builder2.AddContent(72, riskFactor);
                                    __builder2.AddMarkupContent(73, " <br>");
                                }
                                if (!String.IsNullOrEmpty(carePlanReviewStatement.PreviousStatement.CustomRiskFactor)) {
                                    __builder2.AddContent(74, carePlanReviewStatement.PreviousStatement.CustomRiskFactor);
                                    __builder2.AddMarkupContent(75, " <br>");
                                }
                            }
                        }));
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();

                    __builder.OpenElement(77, "div");
                    __builder.AddAttribute(78, "class", "col");
                    __builder.OpenComponent<StackedField>(79);
                    __builder.AddComponentParameter(80, "Label", "Risk Factors");
                    __builder.AddAttribute(81, "ChildContent", (RenderFragment)(__builder2 => {
                        // With a deleted statement CurrentStatement is null, the null-conditional
                        // chain yields null, and the first test prints None, so the loop below is
                        // reached only when the current statement exists.
                        if (carePlanReviewStatement.CurrentStatement?.RiskFactors == null || carePlanReviewStatement.CurrentStatement?.RiskFactorCount() == 0) {
                            __builder2.AddMarkupContent(82, "<span>None</span>");
                        } else {
                            foreach (var riskFactor in carePlanReviewStatement.CurrentStatement?.RiskFactors) {
                                __builder2.AddContent(83, riskFactor);
                                __builder2.AddMarkupContent(84, " <br>");
                            }
                            if (!String.IsNullOrEmpty(carePlanReviewStatement.CurrentStatement?.CustomRiskFactor)) {
                                __builder2.AddContent(85, carePlanReviewStatement.CurrentStatement?.CustomRiskFactor);
                                __builder2.AddMarkupContent(86, " <br>");
                            }
                        }
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();

                    __builder.AddMarkupContent(87, "<div class=\"col-1\"></div>");

                    __builder.CloseElement();
                }
            };

        /// <summary>
        /// Pairs a previous and a current statement for one row; either side may be null, but not
        /// both in the calls made by BuildRenderTree.
        /// </summary>
        private record struct CarePlanReviewStatement(CarePlanStatement PreviousStatement, CarePlanStatement CurrentStatement, Boolean RiskFactorsVisible);

        /// <summary>
        /// Draws one goal row: previous details on the left when a previous goal exists, current
        /// details on the right, then a status cell.
        /// </summary>
        private RenderFragment<CarePlanReviewGoal> CarePlanReviewGoalDisplay = (carePlanReviewGoal) =>
            __builder => {
                __builder.OpenElement(88, "div");
                __builder.AddAttribute(89, "class", "row hover-row");
                __builder.AddAttribute(90, "style", "padding-bottom:15px;");

                __builder.OpenElement(91, "div");
                __builder.AddAttribute(92, "class", "col");
                // New goals have no previous side, so the left column is an empty div that keeps
                // the right column in place.
                if (carePlanReviewGoal.PreviousGoal != null) {
                    __builder.OpenElement(93, "div");
                    __builder.AddAttribute(94, "class", "row");

                    __builder.OpenElement(95, "div");
                    __builder.AddAttribute(96, "class", "col");
                    __builder.OpenComponent<StackedField>(97);
                    __builder.AddComponentParameter(98, "Label", "Goal");
                    __builder.AddAttribute(99, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(100, carePlanReviewGoal.PreviousGoal.Description)));
                    __builder.CloseComponent();
                    __builder.OpenComponent<StackedField>(102);
                    __builder.AddComponentParameter(103, "Label", "Evaluation Note");
                    __builder.AddAttribute(104, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(105, carePlanReviewGoal.PreviousGoal.Note)));
                    __builder.CloseComponent();
                    __builder.OpenComponent<StackedField>(107);
                    __builder.AddComponentParameter(108, "Label", "Barriers");
                    __builder.AddAttribute(109, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(110, carePlanReviewGoal.PreviousGoal.Barriers)));
                    __builder.CloseComponent();
                    __builder.CloseElement();

                    __builder.OpenElement(112, "div");
                    __builder.AddAttribute(113, "class", "col-3");
                    __builder.OpenComponent<StackedField>(114);
                    __builder.AddComponentParameter(115, "Label", "Type");
                    __builder.AddAttribute(116, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(117, carePlanReviewGoal.PreviousGoal.Type.GetDisplayName())));
                    __builder.CloseComponent();
                    __builder.OpenComponent<StackedField>(119);
                    __builder.AddComponentParameter(120, "Label", "Priority");
                    __builder.AddAttribute(121, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(122, carePlanReviewGoal.PreviousGoal.Priority)));
                    __builder.CloseComponent();
                    if (carePlanReviewGoal.StageOfChangeVisible) {
                        __builder.OpenComponent<StackedField>(123);
                        __builder.AddComponentParameter(124, "Label", "Stage of Change");
                        __builder.AddAttribute(125, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(126, carePlanReviewGoal.PreviousGoal.StateOfChange.GetDisplayName())));
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                __builder.CloseElement();

                // The right column is always drawn; each value uses a null-conditional so a
                // deleted goal shows labels with empty values.
                __builder.OpenElement(128, "div");
                __builder.AddAttribute(129, "class", "col");
                __builder.OpenElement(130, "div");
                __builder.AddAttribute(131, "class", "row");

                __builder.OpenElement(132, "div");
                __builder.AddAttribute(133, "class", "col");
                __builder.OpenComponent<StackedField>(134);
                __builder.AddComponentParameter(135, "Label", "Goal");
                __builder.AddAttribute(136, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(137, carePlanReviewGoal.CurrentGoal?.Description)));
                __builder.CloseComponent();
                __builder.OpenComponent<StackedField>(139);
                __builder.AddComponentParameter(140, "Label", "Evaluation Note");
                __builder.AddAttribute(141, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(142, carePlanReviewGoal.CurrentGoal?.Note)));
                __builder.CloseComponent();
                __builder.OpenComponent<StackedField>(144);
                __builder.AddComponentParameter(145, "Label", "Barriers");
                __builder.AddAttribute(146, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(147, carePlanReviewGoal.CurrentGoal?.Barriers)));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.OpenElement(149, "div");
                __builder.AddAttribute(150, "class", "col-3");
                __builder.OpenComponent<StackedField>(151);
                __builder.AddComponentParameter(152, "Label", "Type");
                // The null-conditional applies to the whole chain, so GetDisplayName is not called
                // when CurrentGoal is null.
                __builder.AddAttribute(153, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(154, carePlanReviewGoal.CurrentGoal?.Type.GetDisplayName())));
                __builder.CloseComponent();
                __builder.OpenComponent<StackedField>(156);
                __builder.AddComponentParameter(157, "Label", "Priority");
                __builder.AddAttribute(158, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(159, carePlanReviewGoal.CurrentGoal?.Priority)));
                __builder.CloseComponent();
                // Stage of change fields are drawn on both sides only when the configuration
                // enables them.
                if (carePlanReviewGoal.StageOfChangeVisible) {
                    __builder.OpenComponent<StackedField>(160);
                    __builder.AddComponentParameter(161, "Label", "Stage of Change");
                    __builder.AddAttribute(162, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(163, carePlanReviewGoal.CurrentGoal?.StateOfChange.GetDisplayName())));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(165, "div");
                __builder.AddAttribute(166, "class", "col-1");
                // The status checks run in order and the first match wins: Deleted when the
                // current goal is missing, Ended with its close reason when closed, New when there
                // was no previous goal, Revised when the description text differs, otherwise
                // Ongoing.
                if (carePlanReviewGoal.CurrentGoal == null) {
                    __builder.AddMarkupContent(167, "Deleted\n");
                } else if (carePlanReviewGoal.CurrentGoal.CloseDate.HasValue) {
                    __builder.AddMarkupContent(168, "Ended\n<br>");
                    __builder.AddContent(169, carePlanReviewGoal.CurrentGoal.CloseReason.GetDisplayName());
                } else if (carePlanReviewGoal.PreviousGoal == null) {
                    __builder.AddMarkupContent(170, "New\n");
                } else if (carePlanReviewGoal.CurrentGoal.Description != carePlanReviewGoal.PreviousGoal.Description) {
                    __builder.AddMarkupContent(171, "Revised\n");
                } else {
                    __builder.AddMarkupContent(172, "Ongoing\n");
                }
                __builder.CloseElement();

                __builder.CloseElement();
            };

        /// <summary>
        /// Pairs a previous and a current goal for one row and carries the stage of change setting
        /// into the fragment.
        /// </summary>
        private record struct CarePlanReviewGoal(CarePlanGoal PreviousGoal, CarePlanGoal CurrentGoal, Boolean StageOfChangeVisible);

        /// <summary>
        /// Draws one intervention row with the same three-column layout and status rules as goals,
        /// indented by left padding to sit under its goal.
        /// </summary>
        private RenderFragment<CarePlanReviewIntevention> CarePlanReviewInterventionDisplay = (carePlanReviewIntervention) =>
            __builder => {
                __builder.OpenElement(173, "div");
                __builder.AddAttribute(174, "class", "row hover-row");
                __builder.AddAttribute(175, "style", "padding-bottom: 15px;");

                __builder.OpenElement(176, "div");
                __builder.AddAttribute(177, "class", "col");
                // The previous side is drawn only when a previous intervention exists, so new
                // interventions leave the left column empty.
                if (carePlanReviewIntervention.PreviousIntervention != null) {
                    __builder.OpenElement(178, "div");
                    __builder.AddAttribute(179, "class", "row");

                    __builder.OpenElement(180, "div");
                    __builder.AddAttribute(181, "class", "col");
                    __builder.AddAttribute(182, "style", "padding-left:10px;");
                    __builder.OpenComponent<StackedField>(183);
                    __builder.AddComponentParameter(184, "Label", "Intervention");
                    __builder.AddAttribute(185, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(186, carePlanReviewIntervention.PreviousIntervention.Description)));
                    __builder.CloseComponent();
                    __builder.OpenComponent<StackedField>(188);
                    __builder.AddComponentParameter(189, "Label", "Services");
                    __builder.AddAttribute(190, "ChildContent", (RenderFragment)(__builder2 => {
                        // Each service is added directly after the previous one, with no separator
                        // between them.
                        foreach (var service in carePlanReviewIntervention.PreviousIntervention.Services) {
                            __builder2.AddContent(191, service);
                        }
                    }));
                    __builder.CloseComponent();
                    if (carePlanReviewIntervention.ResponsiblePartyVisible) {
                        __builder.OpenComponent<StackedField>(192);
                        __builder.AddComponentParameter(193, "Label", "Responsible Party");
                        __builder.AddAttribute(194, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(195, carePlanReviewIntervention.PreviousIntervention.ResponsibleParty)));
                        __builder.CloseComponent();
                    }
                    __builder.CloseElement();

                    __builder.OpenElement(197, "div");
                    __builder.AddAttribute(198, "class", "col-3");
                    __builder.OpenComponent<StackedField>(199);
                    __builder.AddComponentParameter(200, "Label", "PayerSource");
                    __builder.AddAttribute(201, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(202, carePlanReviewIntervention.PreviousIntervention.PayerSource)));
                    __builder.CloseComponent();
                    __builder.CloseElement();

                    __builder.CloseElement();
                }
                __builder.CloseElement();

                __builder.OpenElement(204, "div");
                __builder.AddAttribute(205, "class", "col");
                __builder.OpenElement(206, "div");
                __builder.AddAttribute(207, "class", "row");

                __builder.OpenElement(208, "div");
                __builder.AddAttribute(209, "class", "col");
                __builder.AddAttribute(210, "style", "padding-left:20px;");
                __builder.OpenComponent<StackedField>(211);
                __builder.AddComponentParameter(212, "Label", "Intervention");
                __builder.AddAttribute(213, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(214, carePlanReviewIntervention.CurrentIntervention?.Description)));
                __builder.CloseComponent();
                __builder.OpenComponent<StackedField>(216);
                __builder.AddComponentParameter(217, "Label", "Services");
                __builder.AddAttribute(218, "ChildContent", (RenderFragment)(__builder2 => {
                    // The empty collection fallback lets a deleted intervention render an empty
                    // Services field instead of iterating a null.
                    foreach (var service in carePlanReviewIntervention.CurrentIntervention?.Services ?? []) {
                        __builder2.AddContent(219, service);
                    }
                }));
                __builder.CloseComponent();
                if (carePlanReviewIntervention.ResponsiblePartyVisible) {
                    __builder.OpenComponent<StackedField>(220);
                    __builder.AddComponentParameter(221, "Label", "Responsible Party");
                    __builder.AddAttribute(222, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(223, carePlanReviewIntervention.CurrentIntervention?.ResponsibleParty)));
                    __builder.CloseComponent();
                }
                __builder.CloseElement();

                __builder.OpenElement(225, "div");
                __builder.AddAttribute(226, "class", "col-3");
                __builder.OpenComponent<StackedField>(227);
                __builder.AddComponentParameter(228, "Label", "Payer Source");
                __builder.AddAttribute(229, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(230, carePlanReviewIntervention.CurrentIntervention?.PayerSource)));
                __builder.CloseComponent();
                __builder.CloseElement();

                __builder.CloseElement();
                __builder.CloseElement();

                __builder.OpenElement(232, "div");
                __builder.AddAttribute(233, "class", "col-1");
                // Same order as for goals, but an ended intervention shows no close reason;
                // Revised again depends only on the description text.
                if (carePlanReviewIntervention.CurrentIntervention == null) {
                    __builder.AddMarkupContent(234, "Deleted\n");
                } else if (carePlanReviewIntervention.CurrentIntervention.CloseDate.HasValue) {
                    __builder.AddMarkupContent(235, "Ended\n");
                } else if (carePlanReviewIntervention.PreviousIntervention == null) {
                    __builder.AddMarkupContent(236, "New\n");
                } else if (carePlanReviewIntervention.CurrentIntervention.Description != carePlanReviewIntervention.PreviousIntervention.Description) {
                    __builder.AddMarkupContent(237, "Revised\n");
                } else {
                    __builder.AddMarkupContent(238, "Ongoing\n");
                }
                __builder.CloseElement();

                __builder.CloseElement();
            };

        /// <summary>
        /// Pairs a previous and a current intervention for one row and carries the responsible
        /// party setting into the fragment; either side may be null.
        /// </summary>
        private record struct CarePlanReviewIntevention(CarePlanIntervention PreviousIntervention, CarePlanIntervention CurrentIntervention, Boolean ResponsiblePartyVisible);
    }
}
