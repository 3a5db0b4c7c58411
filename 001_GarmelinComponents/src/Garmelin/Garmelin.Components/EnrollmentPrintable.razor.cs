/*
 * Renders a printable audit of one member enrollment. On initialization it loads the member and
 * picks one of the member's enrollments by plan id and active date. It then fetches that
 * enrollment's initial assessments and the member's medication list, and sets a flag that swaps a
 * loader for the full card. The render pass walks a fixed run of sections, each a gray header
 * followed by label/value fields whose answers come from the assessment whose form name contains
 * "(RN)" or the one whose name contains "(SW)". Small static helpers open each field at a
 * caller-supplied sequence number and derive the next numbers from it, so each call site reserves
 * a block of numbers. Two buttons at the end open a care plan print page through a JavaScript
 * function and download a generated document through the HTTP client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    /// <summary>
    /// Renders nothing but a loader until loading finishes, and nothing at all for any Type other
    /// than the one value the render pass checks. MemberId, BenefitPlanId and ActiveDate together
    /// must identify one of the member's enrollments, because the render code dereferences the
    /// chosen enrollment without a null check.
    /// </summary>
    public class EnrollmentPrintable : MComponent
    {
        [Inject]
        private NotificationService NotificationService { get; set; }

        [Inject]
        private HttpClient Http { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Used for the member lookup, and concatenated as-is into the print page URL and the
        /// document download URL.
        /// </summary>
        [Parameter]
        public string MemberId { get; set; }

        /// <summary>
        /// Compared for exact equality with each enrollment's plan id; together with ActiveDate it
        /// selects the enrollment, and the first match wins.
        /// </summary>
        [Parameter]
        public string BenefitPlanId { get; set; }

        /// <summary>
        /// Must equal the enrollment's active date exactly, time part included, for that enrollment
        /// to be selected.
        /// </summary>
        [Parameter]
        public DateTime ActiveDate { get; set; }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so a value that differs only in case
        /// renders an empty component once loading finishes.
        /// </summary>
        [Parameter]
        public string Type { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        /// <summary>
        /// Produces a fragment for a given header text: a bordered row holding a gray column
        /// holding the label text. Its numbers 470 to 479 sit above the highest number the page
        /// body uses, 469.
        /// </summary>
        private RenderFragment<string> SectionHeader = (headerText) => __builder =>
        {
            __builder.OpenElement(470, "div");
            __builder.AddAttribute(471, "class", "row");
            __builder.AddAttribute(472, "style", "border-top: 2px solid lightgray; padding-top:5px;");
            __builder.OpenElement(473, "div");
            __builder.AddAttribute(474, "class", "col");
            __builder.AddAttribute(475, "style", "background-color: lightgray;");
            __builder.OpenElement(476, "div");
            __builder.AddAttribute(477, "class", "label");
            __builder.AddAttribute(478, "style", "padding: 5px; font-size: 12pt");
            __builder.AddContent(479, headerText);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        };

        /// <summary>
        /// Filled once in OnInitializedAsync. The render pass reads member and enrollment
        /// unconditionally, so it goes past the loader only after loaded is true. The two
        /// assessments can stay null, and every section that reads one checks it first.
        /// </summary>
        private Member member = null;
        private Enrollment enrollment = null;
        private Assessment rnAssessment = null;
        private Assessment swAssessment = null;
        private MedicationList medicationList = null;
        /// <summary>
        /// Set as the very last step of loading, so any render during an awaited call shows the
        /// loader instead of reading fields that are still null.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// True while the backup plan download request is in flight. The render pass uses it to
        /// disable the download button and to show the small loader inside it.
        /// </summary>
        private bool generatingErBackupPlan = false;

        /// <summary>
        /// Keeps medications with no end date or with an end date of today or later. For example,
        /// one that ended yesterday is dropped and one ending today is kept. The result is null
        /// when no medication list has been loaded.
        /// </summary>
        private IEnumerable<Medication> Medications
        {
            get
            {
                return this.medicationList?.Medications.Where(m => !m.EndDate.HasValue || m.EndDate >= DateTime.Today);
            }
        }

        /// <summary>
        /// Sequence numbers are literal constants tied to each source position, so the renderer can
        /// pair frames across renders. Inside loops every iteration reuses the same numbers, and
        /// helper calls are spaced so that their derived numbers never overlap the next call
        /// site's.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!this.loaded)
            {
                builder.OpenComponent<TelerikLoaderContainer>(0);
                builder.AddComponentParameter(1, "Size", "lg");
                builder.CloseComponent();
                return;
            }

            // Only this one audit type has a layout; any other type leaves the component empty
            // after the loader disappears.
            if (this.Type != "NCQA")
            {
                return;
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header");
            builder.AddMarkupContent(6, "<span>NCQA Enrollment Audit</span>\n");
            // The right-floated cell shows the date of rendering, not a date taken from the loaded
            // data.
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "float-end");
            builder.AddAttribute(9, "style", "width:100px;");
            builder.AddContent(10, DateTime.Today.ToString("M/d/yyyy"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "card-body");
            builder.AddAttribute(14, "style", "margin-left:10px; margin-right: 10px;");

            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "row");
            // Worked numbering: AddColumnField at 17 opens the column div at 17 and sets its class
            // at 18. It then calls AddField at 19, which uses 19, 20 and 21, and the content
            // lambda writes at 22. That leaves 23 free before the next call at 24.
            AddColumnField(builder, 17, "Member ID", content => content.AddContent(22, this.member.ExternalMemberId));
            AddColumnField(builder, 24, "Intake Date", content => content.AddContent(29, this.enrollment.IntakeDate));
            AddColumnField(builder, 31, "Assessment Date", content =>
            {
                if (this.rnAssessment != null)
                {
                    content.AddContent(36, this.rnAssessment.Date.ToShortDateString());
                }
                else
                {
                    content.AddContent(37, "None");
                }
            });
            builder.CloseElement();

            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "row");
            builder.AddAttribute(41, "style", "padding-bottom: 5px;");
            AddColumnField(builder, 42, "Program", content => content.AddContent(47, this.enrollment.BenefitPlan.Name));
            // The method group is converted to a RenderFragment, so the status text is built
            // inside the field's child content.
            AddColumnField(builder, 49, "Status", this.RenderEnrollmentStatus);
            // An empty third column keeps this row's two fields aligned with the three columns of
            // the row above.
            builder.AddMarkupContent(63, "<div class=\"col\"></div>");
            builder.CloseElement();

            builder.AddContent(64, this.SectionHeader("Health Status (Condition and specific issues)"));
            if (this.rnAssessment != null)
            {
                // The RN form must contain a section with exactly this name; List.Find returns
                // null when none matches, and the next statement reads its Questions.
                var dddSection = this.rnAssessment.Form.Sections.Find(s => s.Name == "Disease, Diagnosis & Disabilities");
                // Selects condition questions whose first choice is the "Not present" option and
                // whose answer is anything else, so only conditions marked present are listed. For
                // example, a question with choices "Not present", "Primary" answered "Primary" is
                // shown; one answered "Not present" is skipped; a question without choices is
                // skipped.
                var presentConditions = dddSection.Questions
                    .Where(q => q.Choices != null)
                    .Where(q => q.Choices.Count > 0)
                    .Where(q => q.Choices[0].Value == "Not present")
                    .Where(q => q.Answer != "Not present");

                foreach (var question in presentConditions)
                {
                    // Every iteration reuses sequence 65, which AddTextField expands to 65 through
                    // 68, so the next fixed call starts at 69.
                    AddTextField(builder, 65, question.Text, question.Answer);
                }

                // Takes the first question whose text starts with the comments prefix, so longer
                // variants of that text also match. The section must contain one, since Answer is
                // read from the result directly.
                AddTextField(builder, 69, "DDD Comments",
                    dddSection.Questions.FirstOrDefault(q => q.Text.StartsWith("Comments and Additional Information")).Answer);
            }

            builder.AddContent(73, this.SectionHeader("Clinical History"));
            // The grid gets the filtered Medications list, so ended medications never appear.
            // Sorting stays enabled, starting from the order set in InitializeMedicationGrid.
            builder.OpenComponent<TelerikGrid<Medication>>(74);
            builder.AddComponentParameter(75, "Size", ThemeConstants.Grid.Size.Small);
            builder.AddComponentParameter(76, "Data", this.Medications);
            builder.AddComponentParameter(77, "Sortable", true);
            builder.AddComponentParameter(78, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<Medication>>(this, this.InitializeMedicationGrid));
            builder.AddComponentParameter(79, "Class", "no-scroll no-click");
            // The column definitions live in RenderMedicationColumns, which uses sequence numbers
            // 81 to 126. That is why the next fixed number here is 127.
            builder.AddComponentParameter(80, "GridColumns", (RenderFragment)this.RenderMedicationColumns);
            builder.CloseComponent();

            builder.AddContent(127, this.SectionHeader("ADLS"));
            if (this.rnAssessment != null)
            {
                // Reads questions by key through the form indexer, so all four keys must exist in
                // the RN form.
                var bed = this.rnAssessment.Form["Bed"];
                var transferring = this.rnAssessment.Form["Transferring"];
                var toileting = this.rnAssessment.Form["Toileting"];
                var eating = this.rnAssessment.Form["EatingFeeding"];

                AddTextField(builder, 128, bed.Text, bed.Answer);
                AddTextField(builder, 132, transferring.Text, transferring.Answer);
                AddTextField(builder, 136, toileting.Text, toileting.Answer);
                AddTextField(builder, 140, eating.Text, eating.Answer);
            }

            builder.AddContent(144, this.SectionHeader("IADLS"));
            if (this.rnAssessment != null)
            {
                // IADL answers live in a sub-form attached to the "Iadl" question; the performance
                // and capacity questions are read from that nested form.
                var iadlForm = this.rnAssessment.Form["Iadl"].Form;

                // Each AddPerformanceField call uses seven numbers: 145 through 151 here. The
                // calls are therefore spaced seven apart, at 145, 152 and 159.
                AddPerformanceField(builder, 145, "Meal Prep", iadlForm["MealPrepPerformance"], iadlForm["MealPrepCapacity"]);
                AddPerformanceField(builder, 152, "Managing Finances", iadlForm["ManagingFinancesPerformance"], iadlForm["ManagingFinancesCapacity"]);
                AddPerformanceField(builder, 159, "Shopping", iadlForm["ShoppingPerformance"], iadlForm["ShoppingCapacity"]);
            }

            builder.AddContent(166, this.SectionHeader("Behavioral Health"));
            if (this.swAssessment != null)
            {
                // Lists every question of the named section in the form's own list order; the
                // section must exist in the SW form.
                foreach (var question in this.swAssessment.Form.Sections.Find(s => s.Name == "Mood & Behavior Patterns").Questions)
                {
                    AddTextField(builder, 167, question.Text, question.Answer);
                }
            }

            builder.AddContent(171, this.SectionHeader("Cognitive Function"));
            if (this.swAssessment != null)
            {
                foreach (var question in this.swAssessment.Form.Sections.Find(s => s.Name == "Cognitive Patterns").Questions)
                {
                    AddTextField(builder, 172, question.Text, question.Answer);
                }
            }

            builder.AddContent(176, this.SectionHeader("SDOH"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                // Multi-select answers are stored joined by '^'. Replacing it gives a readable
                // list, for example "Housing^Food" becomes "Housing, Food". A null answer stays
                // null because of the null-conditional call.
                AddTextField(builder, 177, "The following social determinants have been identified by the client, informal support system and case management team:",
                    form.GetAnswerByQuestionText("The following social determinants have been identified by the client, informal support system and case management team:")?.Replace("^", ", "));
                AddTextField(builder, 181, "Action Plan to mitigate social determinants",
                    form.GetAnswerByQuestionText("Action Plan to mitigate social determinants"));
            }

            builder.AddContent(185, this.SectionHeader("Social Functioning"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                // The label shown is a fixed string, while the lookup must match the question text
                // exactly as the form stores it. That is why some labels below differ from their
                // lookup strings.
                AddTextField(builder, 186, "Participation in social activities of long-standing interests",
                    form.GetAnswerByQuestionText("Participation in social activities of long-standing interests"));
                AddTextField(builder, 191, "Visit with a long-standing social relation or family member",
                    form.GetAnswerByQuestionText("Visit with a long-standing social relation or family member"));
                AddTextField(builder, 196, "Other interaction with long-standing social relation or family member via telephone or email",
                    form.GetAnswerByQuestionText("Other interaction with long-standing social relation or family member via telephone or email"));
                AddTextField(builder, 201, "Conflict or anger with family or friends",
                    form.GetAnswerByQuestionText("Conflict or anger with family or friends"));
                AddTextField(builder, 206, "Fearful of family member or close acquaintance",
                    form.GetAnswerByQuestionText("Fearful of family member or close acquaintance"));
                AddTextField(builder, 211, "Neglected, abused or mistreated",
                    form.GetAnswerByQuestionText("Neglected, abused or mistreated"));
                AddTextField(builder, 216, "Changes in social activites in the last 90 days or since last assessment if less than 90 days?",
                    form.GetAnswerByQuestionText("Changes in social activites in the last 90 days or since last assessment if less than 90 days?"));
                AddTextField(builder, 221, "If there is a decline with distress, what are the factors?",
                    form.GetAnswerByQuestionText("If there is a decline with distress, what are the factors?"));
                AddTextField(builder, 226, "Length of time alone during the day (morning and afternoon)",
                    form.GetAnswerByQuestionText("Lenth of time alone during the day (morning and afternoon)"));
                AddTextField(builder, 231, "Says or indicates that he/she feels lonely",
                    form.GetAnswerByQuestionText("Says or indicates that he/she feels lonely"));
                AddTextField(builder, 236, "Major Life Stressors in the last 90 days",
                    form.GetAnswerByQuestionText("Major Life Stressors in the last 90 days"));
                AddTextField(builder, 241, "Comments and Additional Information",
                    form.GetAnswerByQuestionText("Comments and Additional Information"));
            }

            builder.AddContent(245, this.SectionHeader("Health Beliefs"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                // This section mixes sources: the tobacco and alcohol answers come from the SW
                // form and the self-rated health answer from the RN form. Each part has its own
                // null check.
                AddTextField(builder, 246, "Smokes or chews tobacco daily",
                    form.GetAnswerByQuestionText("Smokes or chews tobacco daily"));
                AddTextField(builder, 250, "Alcohol - Number of drinks usually consumed per day",
                    form.GetAnswerByQuestionText("Alcohol-Number of drinks usually consumed per day"));
            }
            if (this.rnAssessment != null)
            {
                AddTextField(builder, 254, "Self-reported Health - In general, how do you rate your health?",
                    this.rnAssessment.Form.GetAnswerByQuestionText("Self-reported Health-In general how do you rate your health?"));
            }

            builder.AddContent(258, this.SectionHeader("Cultural"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                AddTextField(builder, 259, "Cultural Preferences/Requests",
                    form.GetAnswerByQuestionText("Cultural Preferences/Requests"));
                AddTextField(builder, 263, "Actions for Honoring Cultural Preferences/Requests",
                    form.GetAnswerByQuestionText("Actions for Honoring Cultural"));
            }

            builder.AddContent(267, this.SectionHeader("Linguistics"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                AddTextField(builder, 268, "Primary Language Understood", form.GetAnswerByQuestionText("Primary Language Understood"));
                AddTextField(builder, 272, "Other Primary Language Understood", form.GetAnswerByQuestionText("Other Primary Language Understood"));
                AddTextField(builder, 276, "Primary Language Read", form.GetAnswerByQuestionText("Primary Language Read"));
                AddTextField(builder, 280, "Other Primary Language Read", form.GetAnswerByQuestionText("Other Primary Language Read"));
                AddTextField(builder, 284, "Primary Language Spoken", form.GetAnswerByQuestionText("Primary Language Spoken"));
                AddTextField(builder, 288, "Other Primary Language Spoken", form.GetAnswerByQuestionText("Other Primary Language Spoken"));
                AddTextField(builder, 292, "Primary Language Written", form.GetAnswerByQuestionText("Primary Language Written"));
                AddTextField(builder, 296, "Other Primary Language Written", form.GetAnswerByQuestionText("Other Primary Language Written"));
            }

            builder.AddContent(300, this.SectionHeader("Visual"));
            if (this.rnAssessment != null)
            {
                var form = this.rnAssessment.Form;
                AddTextField(builder, 301, "Vision-Ability to see in adequate light",
                    form.GetAnswerByQuestionText("Vision-Ability to see in adequate light"));
                // The comments question is found inside the Vision section because the same
                // question text appears in several sections. Both the section and the question
                // must exist, since Answer is read without a check.
                AddTextField(builder, 305, "Comments and Additional Information",
                    form.Sections.Find(s => s.Name == "Vision").Questions.Find(q => q.Text == "Comments and Additional Information").Answer);
            }

            builder.AddContent(309, this.SectionHeader("Hearing"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                AddTextField(builder, 310, "Hearing-Ability to hear (with hearing apppliance if used)",
                    form.GetAnswerByQuestionText("Hearing-Ability to hear (with hearing apppliance if used)"));
                AddTextField(builder, 314, "Making self understood (expressing information content both verbal and non-verbal)",
                    form.GetAnswerByQuestionText("Making self understood (expressing information content both verbal and non-verbal)"));
                AddTextField(builder, 318, "Ability to understand others (understands verbal information-however able with hearing appliance if used",
                    form.GetAnswerByQuestionText("Ability to understand others (understands verbal information-however able with hearing appliance if used"));
                // Same section-scoped lookup as the vision comments, here against the SW form's
                // hearing section.
                AddTextField(builder, 322, "Comments and Additional Information",
                    form.Sections.Find(s => s.Name == "Communication/Hearing").Questions.Find(q => q.Text == "Comments and Additional Information").Answer);
            }

            builder.AddContent(326, this.SectionHeader("Physical Environment"));
            if (this.swAssessment != null)
            {
                foreach (var question in this.swAssessment.Form.Sections.Find(s => s.Name == "Environmental Assessment").Questions)
                {
                    // Environmental answers may be '^'-joined selections, shown comma-separated
                    // just like the SDOH list.
                    AddTextField(builder, 327, question.Text, question.Answer?.Replace("^", ", "));
                }
            }

            builder.AddContent(331, this.SectionHeader("Unpaid Caregivers"));
            if (this.swAssessment != null)
            {
                foreach (var question in this.swAssessment.Form.Sections.Find(s => s.Name == "Informal Support Services").Questions)
                {
                    // The lambda captures this iteration's question; C# foreach gives each
                    // iteration its own variable, so each field later renders its own answer.
                    AddField(builder, 332, question.Text, content => RenderCaregiverAnswer(content, question));
                }
            }

            builder.AddContent(358, this.SectionHeader("Paid Caregivers"));
            if (this.rnAssessment != null)
            {
                // Follows a fixed path: the Service Utilization section, then its "Formal Care"
                // question, then that question's sub-form. Each step must exist. The sub-form's
                // sections are listed by DisplayOrder.
                var formalCareSections = this.rnAssessment.Form.Sections
                    .Find(s => s.Name == "Service Utilization").Questions
                    .Find(q => q.Text == "Formal Care").Form.Sections
                    .OrderBy(s => s.DisplayOrder);

                foreach (var section in formalCareSections)
                {
                    // One row per formal-care section: a cell with the section name, then one
                    // column per sub-question in DisplayOrder.
                    builder.OpenElement(359, "div");
                    builder.AddAttribute(360, "class", "row stacked-field");
                    builder.AddAttribute(361, "style", "padding-bottom: 2px;");
                    builder.OpenElement(362, "div");
                    builder.AddAttribute(363, "class", "col value");
                    builder.AddContent(364, section.Name);
                    builder.CloseElement();
                    foreach (var subQuestion in section.Questions.OrderBy(q => q.DisplayOrder))
                    {
                        builder.OpenElement(365, "div");
                        builder.AddAttribute(366, "class", "col");
                        AddTextField(builder, 367, subQuestion.Text, subQuestion.Answer);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }

            builder.AddContent(371, this.SectionHeader("Available Benefits"));
            // The first plan is matched by exact name and the second by name prefix, so both of
            // its named variants share one list. Any other plan name shows the header with no
            // list.
            if (this.enrollment.BenefitPlan.Name == "MI Choice")
            {
                builder.OpenComponent<StackedField>(372);
                builder.AddAttribute(373, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(374,
                    "Adult Day Health<br>" +
                    "Chore Service<br>" +
                    "Community Living Supports<br>" +
                    "Community Transition Services<br>" +
                    "Counseling Services<br>" +
                    "Environmental Accessibility Adaptations<br>" +
                    "Fiscal Intermediary Services (Self-Determination)<br>" +
                    "Goods and Services (Self-Determination)<br>" +
                    "Home Delivered Meals<br>" +
                    "Non-Emergency Medical Transportation<br>" +
                    "Non-Medical Transportation<br>" +
                    "Nursing Services<br>" +
                    "Personal Emergency Response System<br>" +
                    "Private Duty Nursing (Medically Complex Conditions)<br>" +
                    "Respite In-Home<br>" +
                    "Respite Outside the Home<br>" +
                    "Specialized Medical Equipment and Supplies<br>" +
                    "Supports Coordination<br>" +
                    "Training<br>" +
                    "Respiratory therapy<br>" +
                    "Community Health Worker")));
                builder.CloseComponent();
            }
            else if (this.enrollment.BenefitPlan.Name.StartsWith("Senior Millage"))
            {
                builder.OpenComponent<StackedField>(375);
                builder.AddAttribute(376, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(377,
                    "Community Living Supports<br>" +
                    "In-Home Respite")));
                builder.CloseComponent();
            }

            builder.AddContent(378, this.SectionHeader("Community Resources"));
            if (this.swAssessment != null)
            {
                // The two plan families store these questions with different capitalisation and
                // punctuation, so the lookup text is chosen by plan while the label stays the
                // same.
                var isMiChoice = this.enrollment.BenefitPlan.Name == "MI Choice";
                var form = this.swAssessment.Form;
                AddTextField(builder, 379, "Community Resources offered.",
                    form.GetAnswerByQuestionText(isMiChoice ? "Community Resources offered." : "Community Resources Offered"));
                AddTextField(builder, 383, "List Community Resources provided.",
                    form.GetAnswerByQuestionText(isMiChoice ? "List Community Resources provided." : "List Community Resources provided"));
            }

            builder.AddContent(387, this.SectionHeader("Assessment of Needs"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                AddTextField(builder, 388, "Care Coordination needs or unmet needs identified by the participant and their support system",
                    form.GetAnswerByQuestionText("Care Coordination needs or unmet needs identified by the participant and their support system"));
                AddTextField(builder, 392, "Actions for Ensuring Care Coordination",
                    form.GetAnswerByQuestionText("Actions for Ensuring Care Coordination"));
                AddTextField(builder, 396, "Actions for Resolving Unmet Needs",
                    form.GetAnswerByQuestionText("Actions for Resolving Unmet Needs"));
            }

            builder.AddContent(400, this.SectionHeader("Person-Centered Service Plan"));
            if (this.swAssessment != null)
            {
                var form = this.swAssessment.Form;
                // Used below only for the comments lookup. The section must exist because its
                // Questions are read directly.
                var pcspSection = form.Sections.Find(s => s.Name == "Person-Centered Plan");

                // The service plan field has no Label parameter; its lines come from
                // RenderServicePlan.
                builder.OpenComponent<StackedField>(401);
                builder.AddAttribute(402, "ChildContent", (RenderFragment)this.RenderServicePlan);
                builder.CloseComponent();

                // GetPlanQuestionText returns the question text for the enrollment's plan family,
                // or an empty string for any other plan.
                AddTextField(builder, 405, "Barriers identified for meeting care plan goals.",
                    form.GetAnswerByQuestionText(this.GetPlanQuestionText(
                        "Barriers identified for meeting care plan goals.",
                        "Barriers identified for meeting care plan goals")));
                AddTextField(builder, 409, "Individual responsible for selecting place client will live.",
                    form.GetAnswerByQuestionText(this.GetPlanQuestionText(
                        "Individual responsible for selecting place client will live.",
                        "Individual responsible for selecting place where client will love")));
                AddTextField(builder, 413, "Individual chosen setting.",
                    form.GetAnswerByQuestionText(this.GetPlanQuestionText(
                        "Individual chosen setting.",
                        "Individual chosen setting")));
                AddTextField(builder, 417, "Informal supports communication of care plan responsibility.",
                    form.GetAnswerByQuestionText(this.GetPlanQuestionText(
                        "Informal supports communication of care plan responsibility.",
                        "Informal supports communication of care plan responsibility")));
                AddTextField(builder, 421, "Other, Please specify how communication with informal supports will be provided regarding their role in care.",
                    form.GetAnswerByQuestionText("Other, Please specify how communication with informal supports will be provided regarding their role in care."));
                AddTextField(builder, 425, "Comments and Additional Information",
                    pcspSection.Questions.FirstOrDefault(q => q.Text.StartsWith("Comments and Additional Information")).Answer);
                // Multi-line answer rendered by RenderSurrogateDecisionMaker, one line per
                // '^'-separated part.
                AddField(builder, 429, "Surrogate Decision Maker", this.RenderSurrogateDecisionMaker);
                AddTextField(builder, 434, "Surrogate Decision Maker Contact Info",
                    form.GetAnswerByQuestionText("Surrogate Decision Maker Contact Info"));
                AddTextField(builder, 438, "Participant has Advance Medical Directives in place",
                    form.GetAnswerByQuestionText("Participant has Advance Medical Directives in place"));
                AddTextField(builder, 442, "Where are Advance Directives documents located?",
                    form.GetAnswerByQuestionText("Where are Advance Directives documents located?"));
                AddTextField(builder, 446, "Additional info provided on Advance Medical Directives",
                    form.GetAnswerByQuestionText("Additional info provided on Advance Medical Directives"));
            }

            builder.AddMarkupContent(450, "<br>");
            builder.OpenComponent<TelerikButton>(451);
            builder.AddComponentParameter(452, "Icon", SvgIcon.WindowRestore);
            // Opens the care plan print page through the JavaScript helper.
            builder.AddComponentParameter(453, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.PrintCarePlan));
            builder.AddAttribute(454, "ChildContent", (RenderFragment)(content => content.AddContent(455, "Open Current PCSP")));
            builder.CloseComponent();
            builder.AddMarkupContent(456, "<br><br>");

            builder.AddContent(457, this.SectionHeader("ER Back-up Plan"));
            builder.AddMarkupContent(458, "<br>");
            builder.OpenComponent<TelerikButton>(459);
            builder.AddComponentParameter(460, "Icon", SvgIcon.Download);
            builder.AddComponentParameter(461, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.PrintErBackupPlan));
            // Disabled while a download is running, which blocks a second request until the flag
            // is cleared.
            builder.AddComponentParameter(462, "Enabled", !this.generatingErBackupPlan);
            builder.AddAttribute(463, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(464, "Download Current Plan ");
                content.OpenComponent<TelerikLoader>(465);
                content.AddComponentParameter(466, "Size", "sm");
                // The inline loader is shown only while generatingErBackupPlan is true, next to
                // the button text.
                content.AddComponentParameter(467, "Visible", this.generatingErBackupPlan);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(468, "<br>");
            builder.AddMarkupContent(469, "<br>");

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The enrollment counts as active when its active date is not after today and it either
        /// has no closed date or one that is today or later. When activeDate is null, the lifted
        /// comparison is false and the status shows as Closed. Either missing date prints as "?".
        /// </summary>
        private void RenderEnrollmentStatus(RenderTreeBuilder builder)
        {
            var activeDate = this.enrollment.ActiveDate;
            var closedDate = this.enrollment.ClosedDate;

            builder.AddMarkupContent(54, "Currently");
            if (activeDate <= DateTime.Today && (!closedDate.HasValue || closedDate >= DateTime.Today))
            {
                builder.AddContent(55, " Active");
            }
            else
            {
                builder.AddContent(56, " Closed");
            }
            builder.AddMarkupContent(57, "<br>");
            builder.AddContent(58, activeDate?.ToString("M/d/yyyy") ?? "?");
            builder.AddMarkupContent(60, "<text> - </text>");
            builder.AddContent(61, closedDate?.ToString("M/d/yyyy") ?? "?");

            // The length is measured to the closed date, or to today when the enrollment is still
            // open. For example, an open enrollment that became active 60 days ago gives 60 and
            // gets the note; 59 days does not. Nothing is added without an active date.
            if (activeDate.HasValue && ((closedDate ?? DateTime.Today) - activeDate.Value).TotalDays >= 60)
            {
                builder.AddContent(62, " (60 or more days)");
            }
        }

        /// <summary>
        /// Defines six columns. The four templated ones cast the grid's object context to
        /// Medication, and the last two show their fields with default formatting and no title.
        /// </summary>
        private void RenderMedicationColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(81);
            builder.AddComponentParameter(82, "Title", "Medication");
            builder.AddComponentParameter(83, "Field", "Name");
            builder.AddAttribute(84, "Template", (RenderFragment<object>)(context => template =>
            {
                var medication = (Medication)context;
                template.OpenElement(85, "div");
                template.AddContent(86, medication.Name);
                // Herbal or supplement items are tagged after the name so they stand out in the
                // same column.
                if (medication.HerbalSupplement)
                {
                    template.AddContent(87, " (Herb/Supp)");
                }
                template.CloseElement();
                template.OpenElement(89, "div");
                // Builds one detail line of dose, unit, route and frequency, using each enum's
                // display name.
                template.AddContent(90, $"{medication.Dose} {medication.DoseUnit.GetDisplayName()}, {medication.Route.GetDisplayName()}, {medication.Frequency.GetDisplayName()}");
                template.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(92);
            builder.AddComponentParameter(93, "Title", "Date");
            builder.AddComponentParameter(94, "Field", "StartDate");
            builder.AddComponentParameter(95, "Width", "140px");
            builder.AddAttribute(96, "Template", (RenderFragment<object>)(context => template =>
            {
                var medication = (Medication)context;
                // An open-ended medication shows only its start date; an ended one shows start and
                // end as a range.
                if (!medication.EndDate.HasValue)
                {
                    template.OpenElement(97, "span");
                    template.AddContent(98, medication.StartDate.ToString("M/d/yy"));
                    template.CloseElement();
                }
                else
                {
                    template.OpenElement(99, "span");
                    template.AddContent(100, $"{medication.StartDate:M/d/yy} - {medication.EndDate.Value:M/d/yy}");
                    template.CloseElement();
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(102);
            builder.AddComponentParameter(103, "Title", "PRN");
            builder.AddComponentParameter(104, "Field", "Prn");
            builder.AddComponentParameter(105, "Width", "140px");
            builder.AddAttribute(106, "Template", (RenderFragment<object>)(context => template =>
            {
                var medication = (Medication)context;
                template.OpenElement(107, "div");
                template.AddContent(108, medication.Prn.ToYesNo());
                template.CloseElement();
                // The last dose date is shown only when one is recorded, and it appears after the
                // Yes/No line.
                if (medication.LastPrnDoseDate.HasValue)
                {
                    template.AddMarkupContent(109, " Last Dose: ");
                    template.AddContent(110, medication.LastPrnDoseDate.Value.ToString("M/d/yy"));
                }
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(112);
            builder.AddComponentParameter(113, "Title", "Prescriber/Pharmacy");
            builder.AddComponentParameter(114, "Field", "Prescriber");
            builder.AddAttribute(115, "Template", (RenderFragment<object>)(context => template =>
            {
                var medication = (Medication)context;
                template.OpenElement(116, "div");
                template.AddContent(117, medication.Prescriber);
                template.CloseElement();
                template.OpenElement(119, "div");
                template.AddContent(120, medication.Pharmacy);
                template.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(122);
            builder.AddComponentParameter(123, "Field", "Purpose");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(125);
            builder.AddComponentParameter(126, "Field", "Comments");
            builder.CloseComponent();
        }

        /// <summary>
        /// Handles three shapes of answer. A non-form question shows its plain answer. A form
        /// flagged to flatten lists every sub-question as its own field. Any other form is drawn as
        /// a grid, with a header row of question texts and one row per section.
        /// </summary>
        private static void RenderCaregiverAnswer(RenderTreeBuilder builder, Question question)
        {
            if (question.Type != QuestionType.Form)
            {
                builder.AddContent(357, question.Answer);
                return;
            }

            if (question.Form.FlattenSectionsOnDisplay)
            {
                // The second OrderBy sorts the combined sequence again, so questions end up
                // ordered by their own DisplayOrder across all sections. Section order only breaks
                // ties, because LINQ ordering is stable. For example, sections A (order 1:
                // questions 2, 3) and B (order 2: question 1) list B's question first.
                var subQuestions = question.Form.Sections
                    .OrderBy(s => s.DisplayOrder)
                    .SelectMany(s => s.Questions)
                    .OrderBy(q => q.DisplayOrder);

                foreach (var subQuestion in subQuestions)
                {
                    AddTextField(builder, 335, subQuestion.Text, subQuestion.Answer);
                }
                return;
            }

            // The header row takes its column titles from the first section in list order, which
            // is not necessarily the lowest DisplayOrder. Its leading blank cell lines up with the
            // section-name cell in each row below.
            var firstSection = question.Form.Sections[0];
            builder.OpenElement(339, "div");
            builder.AddAttribute(340, "class", "row");
            builder.AddMarkupContent(341, "<div class=\"col\">&nbsp;</div>");
            foreach (var header in firstSection.Questions.OrderBy(q => q.DisplayOrder))
            {
                builder.OpenElement(342, "div");
                builder.AddAttribute(343, "class", "col value");
                builder.AddContent(344, header.Text);
                builder.CloseElement();
            }
            builder.CloseElement();

            foreach (var section in question.Form.Sections.OrderBy(s => s.DisplayOrder))
            {
                builder.OpenElement(345, "div");
                builder.AddAttribute(346, "class", "row");
                builder.AddAttribute(347, "style", "padding-bottom: 2px;");
                builder.OpenElement(348, "div");
                builder.AddAttribute(349, "class", "col value");
                builder.AddContent(350, section.Name);
                builder.CloseElement();
                foreach (var subQuestion in section.Questions.OrderBy(q => q.DisplayOrder))
                {
                    builder.OpenElement(351, "div");
                    builder.AddAttribute(352, "class", "col");
                    AddTextField(builder, 353, subQuestion.Text, subQuestion.Answer);
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Picks the service plan answer by plan name, using the question text stored for that plan
        /// family. Any other plan shows "None". A missing answer becomes an empty string, so the
        /// split below always has at least one part.
        /// </summary>
        private void RenderServicePlan(RenderTreeBuilder builder)
        {
            string servicePlan;
            switch (this.enrollment.BenefitPlan.Name)
            {
                case "MI Choice":
                    servicePlan = this.swAssessment.Form.GetAnswerByQuestionText("The person-centered service plan ") ?? "";
                    break;
                case "Senior Millage(CM)":
                case "Senior Millage(HS)":
                    servicePlan = this.swAssessment.Form.GetAnswerByQuestionText("The Person-Centered Service Plan") ?? "";
                    break;
                default:
                    servicePlan = "None";
                    break;
            }

            // Each '^'-separated part becomes its own line. For example, "Goal A^Goal B" gives
            // "Goal A", a break, "Goal B", a break. An empty answer gives a single break.
            foreach (var line in servicePlan.Split('^'))
            {
                builder.AddContent(403, line);
                builder.AddMarkupContent(404, "<br>");
            }
        }

        /// <summary>
        /// Same '^'-to-line expansion as the service plan. A missing answer becomes an empty string
        /// and renders a single line break.
        /// </summary>
        private void RenderSurrogateDecisionMaker(RenderTreeBuilder builder)
        {
            var surrogate = this.swAssessment.Form.GetAnswerByQuestionText("Surrogate Decision Maker") ?? "";

            foreach (var line in surrogate.Split('^'))
            {
                builder.AddContent(432, line);
                builder.AddMarkupContent(433, "<br>");
            }
        }

        /// <summary>
        /// Returns the question text variant for the enrollment's plan family. Plan names must
        /// match the case labels exactly; any other name returns an empty string.
        /// </summary>
        private string GetPlanQuestionText(string miChoiceText, string seniorMillageText)
        {
            switch (this.enrollment.BenefitPlan.Name)
            {
                case "MI Choice":
                    return miChoiceText;
                case "Senior Millage(CM)":
                case "Senior Millage(HS)":
                    return seniorMillageText;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Uses three sequence numbers: the component at sequence, its Label at sequence + 1 and
        /// its ChildContent at sequence + 2.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenComponent<StackedField>(sequence);
            builder.AddComponentParameter(sequence + 1, "Label", label);
            builder.AddAttribute(sequence + 2, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses four numbers: the three from AddField, and sequence + 3 for the text inside the
        /// child content. A call at 65 therefore covers 65 to 68.
        /// </summary>
        private static void AddTextField(RenderTreeBuilder builder, int sequence, string label, string value)
        {
            AddField(builder, sequence, label, content => content.AddContent(sequence + 3, value));
        }

        /// <summary>
        /// Wraps a field in a column div. It uses sequence and sequence + 1 for the div, then
        /// AddField from sequence + 2, which puts the field's component at sequence + 2 through
        /// sequence + 4.
        /// </summary>
        private static void AddColumnField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "col");
            AddField(builder, sequence + 2, label, content);
            builder.CloseElement();
        }

        /// <summary>
        /// Shows performance and capacity answers on two lines within one field, using seven
        /// numbers from sequence through sequence + 6. Both questions must be non-null because
        /// their answers are read directly.
        /// </summary>
        private static void AddPerformanceField(RenderTreeBuilder builder, int sequence, string label, Question performance, Question capacity)
        {
            AddField(builder, sequence, label, content =>
            {
                content.AddMarkupContent(sequence + 3, "Performance: ");
                content.AddContent(sequence + 4, performance.Answer);
                content.AddMarkupContent(sequence + 5, "<br>Capacity: ");
                content.AddContent(sequence + 6, capacity.Answer);
            });
        }

        /// <summary>
        /// The order matters: the member must load first, because the enrollment comes from its
        /// Enrollments list and the assessment query needs the member id and the enrollment's
        /// active date and plan name. If no enrollment matches, the assessment query fails when it
        /// reads enrollment.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            this.member = await this.ApiService.GetAsync<Member>(MemberId);

            // Both filters must match, and FirstOrDefault takes the first qualifying enrollment in
            // the member's list order.
            this.enrollment = this.member.Enrollments
                .Where(e => e.BenefitPlan.Id == this.BenefitPlanId)
                .Where(e => e.ActiveDate == this.ActiveDate).FirstOrDefault();

            // The query is scoped to this member, this enrollment's active date and this plan's
            // name, and the "initial" argument is passed through to the API service.
            var benefitPlanAssessments = await this.ApiService.GetListAsync<Assessment>(new Dictionary<string, object>() {
                { "memberId", this.member.Id},
                { "enrollmentActiveDate", this.enrollment.ActiveDate.ToShortDateString()},
                { "benefitPlanName", this.enrollment.BenefitPlan.Name} },
                "initial",
                null,
                null
            );

            // Each role's assessment is the first one whose form name contains its marker. A
            // missing role leaves the field null, and every section that reads it skips its
            // fields.
            this.rnAssessment = benefitPlanAssessments.FirstOrDefault(a => a.Form.Name.Contains("(RN)"));
            this.swAssessment = benefitPlanAssessments.FirstOrDefault(a => a.Form.Name.Contains("(SW)"));

            // Medications are fetched by member id only, not by enrollment; the Medications
            // property applies the date filter.
            this.medicationList = await this.ApiService.GetAsync<MedicationList>(new Dictionary<string, string>() {
                { "memberId", this.member.Id} }
            );

            this.loaded = true;
        }

        /// <summary>
        /// Sets the grid's starting sort to the medication Sequence field, ascending. Users can
        /// still re-sort, because the grid is marked Sortable.
        /// </summary>
        private void InitializeMedicationGrid(GridStateEventArgs<Medication> args)
        {
            args.GridState = new GridState<Medication>()
            {
                SortDescriptors = new List<SortDescriptor>
                {
                    new SortDescriptor{ Member = "Sequence", SortDirection = ListSortDirection.Ascending }
                }
            };
        }

        /// <summary>
        /// Delegates to the JavaScript function "blazorOpen" with a relative print URL. The query
        /// fixes the document type and turns off the signature page and print dialog flags.
        /// </summary>
        private async Task PrintCarePlan()
        {
            await this.JsRuntime.InvokeVoidAsync(
                "blazorOpen",
                "print?Type=careplan&MemberId=" + this.MemberId + "&showSignaturePageOnPrint=false&showPrintDialog=false");
        }

        private async Task PrintErBackupPlan()
        {
            // Raised before the first await, so a render while the request is pending shows the
            // button disabled and the loader visible.
            this.generatingErBackupPlan = true;
            // The relative path resolves against the injected client's base address. The document
            // is requested without being saved to the member's documents.
            var response = await Http.GetAsync("member/" + this.MemberId + "/generatedocument?type=EmergencyBackupPlan&saveToDocuments=false");

            if (response.IsSuccessStatusCode)
            {
                var stream = await response.Content.ReadAsStreamAsync();

                // The download starts only when the response carries both content headers. If
                // either is missing, a successful response produces no download and no
                // notification.
                if (response.Content.Headers.TryGetValues("Content-Type", out var contentType) 
                    && response.Content.Headers.TryGetValues("Content-Disposition", out var contentDisposition))
                {
                    // Takes the first Content-Disposition value, splits it on "; " and keeps the
                    // first part whose lowercased text starts with "filename". It returns the text
                    // after the first "=". For example, "attachment; filename=plan.pdf" yields
                    // "plan.pdf".
                    var filenamePair = contentDisposition.First().Split("; ")
                        .First(v => v.ToLower().StartsWith("filename")).Split("=")[1];

                    // The response stream is wrapped in a DotNetStreamReference, so the JavaScript
                    // download function can read it from .NET.
                    await JsRuntime.InvokeVoidAsync("downloadFileFromStream", filenamePair, new DotNetStreamReference(stream));
                }
            }
            else
            {
                // Any non-success status gets the same generic message; no status code or body is
                // shown.
                NotificationService.Error($"An unknown error occurred.");
            }
            // Clearing the flag re-enables the button and hides its loader on the next render.
            this.generatingErBackupPlan = false;
        }
    }
}
