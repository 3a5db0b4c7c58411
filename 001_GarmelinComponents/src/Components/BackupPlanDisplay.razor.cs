/*
 * Shows one member's backup plan as a read-only card and lets the user edit it in a modal Telerik
 * window. Whenever parameters are set and the cascaded Member is present, LoadBackupPlan fetches
 * the plan from the API service, falling back to a blank plan tied to that member. The edit button
 * sets showBackupPlan, which drives the window's visibility. The window's editors write straight
 * into the shared Plan object, so the card reflects edits as they are made. Save puts Plan and
 * reloads it, while Close reloads without saving, which discards the unsaved edits; both then hide
 * the window.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using System.Net.Http.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class BackupPlanDisplay : MComponent
    {
        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// While this is null no plan is loaded, and only an empty card div is drawn.
        /// </summary>
        [CascadingParameter] public Member Member { get; set; }
        /// <summary>
        /// Single object shared by the card and the window's editors; each LoadBackupPlan call
        /// replaces it, and it stays null until the first load finishes.
        /// </summary>
        private BackupPlan Plan;
        [Inject]
        private HttpClient Http { get; set; }
        [Inject]
        private IApiService ApiService { get; set; }
        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }

        /// <summary>
        /// Bound to the window's Visible parameter; the edit button sets it, and Save, Close or the
        /// window's own VisibleChanged clear it.
        /// </summary>
        private bool showBackupPlan;

        /// <summary>
        /// Runs on every parameter set, so each one triggers a fresh fetch while Member is
        /// non-null.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (Member != null)
            {
                await LoadBackupPlan();
            }
        }

        private async Task LoadBackupPlan()
        {
            // The plan is requested with the member's id as its only key.
            var backupPlan = await ApiService.GetAsync<BackupPlan>(new Dictionary<string, string>
            {{"memberId", Member.Id}});
            // A null result means no plan is stored yet, so a new plan linked to the member is
            // used instead; the card and editors then always have an object to bind to, and Save
            // sends that object through PutAsync.
            Plan = backupPlan ?? new BackupPlan{Member = new MemberInfo(Member)};
        }

        private bool generatingDocument;

        private void OpenBackupPlanWindow()
        {
            showBackupPlan = true;
        }

        private async Task CloseBackupPlanWindow()
        {
            // The editors have already written into the current Plan, so reloading is what drops
            // cancelled edits; without it they would remain on the card.
            await LoadBackupPlan();
            showBackupPlan = false;
        }

        private async Task SaveBackupPlan()
        {
            // Awaited before the reload so the fetch sees the saved values; if PutAsync throws,
            // the reload and hiding are skipped and the window stays open.
            await ApiService.PutAsync(Plan);
            await LoadBackupPlan();
            showBackupPlan = false;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The card div is always emitted, but its content waits for Plan, so a render before
            // the fetch completes shows an empty card.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            if (Plan != null)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "container-fluid");
                builder.AddAttribute(4, "style", "padding-top:10px;");
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "row");

                // Each AddColumn call takes one sequence number here because it opens a region
                // with its own inner numbering.
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col-auto");
                AddColumn(builder, 9, "Emergency Plan Review Date", Plan.LastReviewDate.ToShortDateString());
                AddColumn(builder, 10, "Evacuation Plan", Plan.EvacuationPlan);
                AddColumn(builder, 11, "Friends and Family Plan", Plan.FriendsAndFamilyPlan);
                AddColumn(builder, 12, "Alternate Caregivers", Plan.AlternateCaregivers);
                builder.CloseElement();

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "col");
                AddColumn(builder, 15, "Advanced Directive", Plan.AdvancedDirective);
                AddColumn(builder, 16, "Advanced Directive Location", Plan.AdvancedDirectiveLocation);
                // A bool passed through AddColumn is rendered via its string form, e.g. True or
                // False.
                AddColumn(builder, 17, "Medical Equipment Requires Power", Plan.MedicalEquipmentRequiresPower);
                AddColumn(builder, 18, "Power Backup System", Plan.PowerBackupSystemDescription);
                AddColumn(builder, 19, "Med List Location", Plan.MedListLocation);
                builder.CloseElement();

                builder.OpenElement(20, "div");
                builder.AddAttribute(21, "class", "col");
                // The edit button only opens the window; Plan is not touched until an editor
                // changes it.
                builder.OpenComponent<MButton>(22);
                builder.AddComponentParameter(23, "Icon", (object)SvgIcon.Pencil);
                builder.AddComponentParameter(24, "Area", (SecureArea?)SecureArea.Members);
                builder.AddComponentParameter(25, "Access", (AccessLevel?)AccessLevel.Edit);
                builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenBackupPlanWindow));
                builder.AddComponentParameter(27, "Class", "float-end");
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();

            // Sequence numbers restart at 30 so they stay distinct from the card's 0 to 27.
            builder.OpenComponent<TelerikWindow>(30);
            builder.AddComponentParameter(31, "Centered", true);
            builder.AddComponentParameter(32, "Modal", true);
            builder.AddComponentParameter(33, "Height", "90%");
            builder.AddComponentParameter(34, "Width", "500px");
            builder.AddComponentParameter(35, "Visible", showBackupPlan);
            // Keeps showBackupPlan in step when the window changes its own visibility; this path
            // skips the reload that CloseBackupPlanWindow does, so edits made so far stay in Plan.
            builder.AddComponentParameter(36, "VisibleChanged", EventCallback.Factory.Create<bool>(this, visible => showBackupPlan = visible));
            builder.AddAttribute(37, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Medical")));
            builder.AddAttribute(38, "WindowActions", (RenderFragment)BuildWindowActions);
            builder.AddAttribute(39, "WindowContent", (RenderFragment)BuildWindowContent);
            builder.CloseComponent();
        }

        private void BuildWindowActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WindowAction>(0);
            builder.AddComponentParameter(1, "Icon", (object)SvgIcon.Save);
            // Save action: persists Plan, reloads it and hides the window, in that order.
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveBackupPlan));
            builder.CloseComponent();

            builder.OpenComponent<WindowAction>(3);
            builder.AddComponentParameter(4, "Name", "Close");
            builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseBackupPlanWindow));
            builder.CloseComponent();
        }

        /// <summary>
        /// Each editor gets Value from Plan, a ValueChanged callback that writes back into Plan,
        /// and where given a ValueExpression naming the same property, which Blazor uses to
        /// identify the field for validation.
        /// </summary>
        private void BuildWindowContent(RenderTreeBuilder builder)
        {
            AddField(builder, 0, "Last Review Date", field =>
            {
                field.OpenComponent<TelerikDatePicker<DateTime?>>(0);
                field.AddComponentParameter(1, "Class", "garmelin-datepicker");
                field.AddComponentParameter(2, "Value", Plan.LastReviewDate);
                field.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Plan.LastReviewDate = value));
                field.AddComponentParameter(4, "ValueExpression", (Expression<Func<DateTime?>>)(() => Plan.LastReviewDate));
                field.CloseComponent();
            });

            AddField(builder, 1, "Evacuation Plan", field =>
                AddTextBox(field, 0, Plan.EvacuationPlan, value => Plan.EvacuationPlan = value, () => Plan.EvacuationPlan));

            AddField(builder, 2, "Friends and Family Emergency Backup Plan", field =>
                AddTextBox(field, 0, Plan.FriendsAndFamilyPlan, value => Plan.FriendsAndFamilyPlan = value, () => Plan.FriendsAndFamilyPlan));

            AddField(builder, 3, "Alternate Caregivers", field =>
                AddTextBox(field, 0, Plan.AlternateCaregivers, value => Plan.AlternateCaregivers = value, () => Plan.AlternateCaregivers));

            AddField(builder, 4, "Advanced Directive", field =>
            {
                // The drop-down offers only these three strings, and the stored AdvancedDirective
                // is passed unchanged as the selected value.
                string[] directiveOptions = { "Yes", "No", "Pending" };
                field.OpenComponent<TelerikDropDownList<string, string>>(0);
                field.AddComponentParameter(1, "Data", directiveOptions);
                field.AddComponentParameter(2, "Class", "garmelin-textbox");
                field.AddComponentParameter(3, "Value", Plan.AdvancedDirective);
                field.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Plan.AdvancedDirective = value));
                field.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => Plan.AdvancedDirective));
                field.CloseComponent();
            });

            AddField(builder, 5, "Advanced Directive Location", field =>
                AddTextBox(field, 0, Plan.AdvancedDirectiveLocation, value => Plan.AdvancedDirectiveLocation = value, () => Plan.AdvancedDirectiveLocation));

            AddField(builder, 6, "Medical Equipment Requires Power", field =>
            {
                field.OpenComponent<YesNoButton>(0);
                field.AddComponentParameter(1, "YesNo", Plan.MedicalEquipmentRequiresPower);
                field.AddComponentParameter(2, "YesNoChanged", EventCallback.Factory.Create<bool>(this, value => Plan.MedicalEquipmentRequiresPower = value));
                field.CloseComponent();
                // The description box appears only while the flag is true; toggling YesNo
                // re-renders through the EventCallback bound to this component. Turning it off
                // hides the box but leaves PowerBackupSystemDescription in Plan.
                if (Plan.MedicalEquipmentRequiresPower)
                {
                    // Sequence 3 follows the YesNoButton's 0 to 2 within this fragment.
                    AddTextBox(field, 3, Plan.PowerBackupSystemDescription, value => Plan.PowerBackupSystemDescription = value,
                        () => Plan.PowerBackupSystemDescription, "Power Backup System Description");
                }
            });

            AddField(builder, 7, "Med List Location", field =>
                AddTextBox(field, 0, Plan.MedListLocation, value => Plan.MedListLocation = value, () => Plan.MedListLocation));
        }

        /// <summary>
        /// Wraps a label and value in a StackedColumn inside a region, so callers pass one sequence
        /// number and the inner numbers 0 to 2 can repeat across calls without clashing in the
        /// render diff.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string label, object value)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<StackedColumn>(0);
            builder.AddComponentParameter(1, "Label", label);
            // The value is captured by the lambda and rendered as text when the column draws its
            // content.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddContent(0, value)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the same region pattern as AddColumn, but the caller supplies the fragment that
        /// renders the editor under the label.
        /// </summary>
        private static void AddField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<StackedField>(0);
            builder.AddComponentParameter(1, "Label", label);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Text editor used for the plan's string fields; setValue writes into Plan and
        /// valueExpression names the same property.
        /// </summary>
        private void AddTextBox(RenderTreeBuilder builder, int sequence, string value, Action<string> setValue,
            Expression<Func<string>> valueExpression, string placeholder = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikTextBox>(0);
            builder.AddComponentParameter(1, "Class", "garmelin-textbox");
            builder.AddComponentParameter(2, "Width", "100%");
            // Placeholder takes sequence 3 only when given; the resulting gap is allowed because
            // each call site still uses the same fixed numbers.
            if (placeholder != null)
            {
                builder.AddComponentParameter(3, "Placeholder", placeholder);
            }
            builder.AddComponentParameter(4, "Value", value);
            // Created with this component as receiver so it re-renders after each change, which is
            // what shows edits on the card.
            builder.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(6, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
