/*
 * Shows a modal Telerik window for editing one Enrollment, with the whole UI built by hand through
 * RenderTreeBuilder instead of markup. Form inputs write straight into the Enrollment's
 * properties. Which optional fields appear depends on the benefit plan matched from the settings
 * list, on the IsPace setting and on permission checks in IStateService. The Save, Delete and
 * Close actions only validate or confirm, then raise the matching parent callback. The matched
 * plan is found on initialization and again when the plan picker reports a change, and each lookup
 * resets two plan-derived flags on the enrollment.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class EnrollmentDialog : ComponentBase
    {
        /// <summary>
        /// Inputs write into this object as the user types, before Save is pressed; the component
        /// never copies or restores it.
        /// </summary>
        [Parameter] public Enrollment Enrollment { get; set; }
        /// <summary>
        /// Raised only after the EditForm's validation passes in SaveEnrollment.
        /// </summary>
        [Parameter] public EventCallback ChangeConfirmed { get; set; }
        /// <summary>
        /// Raised only after the user accepts the confirmation prompt in DeleteEnrollment.
        /// </summary>
        [Parameter] public EventCallback DeleteConfirmed { get; set; }
        [Parameter] public EventCallback ChangeCanceled { get; set; }
        /// <summary>
        /// Telerik dialog service from an ancestor, used for the delete confirmation.
        /// </summary>
        [CascadingParameter] public DialogFactory Dialogs { get; set; }
        [Inject] private IStateService StateService { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildWindowContent, so it holds a value only after the
        /// form has rendered once; SaveEnrollment reads its EditContext.
        /// </summary>
        private EditForm editForm;
        /// <summary>
        /// Full plan record from the settings list whose Id matches Enrollment.BenefitPlan. It is
        /// null when nothing matches, which hides the intake source and primary diagnosis fields.
        /// </summary>
        private BenefitPlan selectedBenefitPlan;

        /// <summary>
        /// Visible is fixed at true, so the window shows for as long as this component is rendered.
        /// The sequence numbers are fixed literals so Blazor's diff can match frames between
        /// renders; keep each one constant at its call site.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddComponentParameter(1, "Width", "600px");
            builder.AddComponentParameter(2, "Centered", true);
            builder.AddComponentParameter(3, "Visible", true);
            builder.AddComponentParameter(4, "Draggable", false);
            builder.AddComponentParameter(5, "Modal", true);
            builder.AddAttribute(6, "WindowTitle", new RenderFragment(title => title.AddContent(7, "Enrollment")));
            builder.AddAttribute(8, "WindowActions", new RenderFragment(BuildWindowActions));
            builder.AddAttribute(24, "WindowContent", new RenderFragment(BuildWindowContent));
            builder.CloseComponent();
        }

        private void BuildWindowActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WindowAction>(9);
            builder.AddComponentParameter(10, "Icon", SvgIcon.Save);
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEnrollment));
            builder.AddComponentParameter(12, "Title", "Save");
            // Save is hidden unless the user has Edit access to the Enrollments area.
            builder.AddComponentParameter(13, "Hidden", !StateService.HasPermission(SecureArea.Enrollments, AccessLevel.Edit));
            builder.CloseComponent();

            builder.OpenComponent<WindowAction>(15);
            builder.AddComponentParameter(16, "Icon", SvgIcon.Trash);
            builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteEnrollment));
            builder.AddComponentParameter(18, "Title", "Delete");
            // Delete is hidden for an enrollment flagged IsNew or when Delete access is missing; a
            // null Enrollment counts as not new.
            builder.AddComponentParameter(19, "Hidden", (Enrollment?.IsNew ?? false) || !StateService.HasPermission(SecureArea.Enrollments, AccessLevel.Delete));
            builder.CloseComponent();

            builder.OpenComponent<WindowAction>(21);
            builder.AddComponentParameter(22, "Name", "Close");
            builder.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            builder.CloseComponent();
        }

        private void BuildWindowContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<EditForm>(25);
            builder.AddComponentParameter(26, "Model", Enrollment);
            // The EditContext argument is ignored; the EditForm builds its own context from Model,
            // and the same field set renders every time.
            builder.AddAttribute(27, "ChildContent", new RenderFragment<EditContext>(context => BuildFormFields));
            builder.AddComponentReferenceCapture(99, reference => editForm = (EditForm)reference);
            builder.CloseComponent();
        }

        private void BuildFormFields(RenderTreeBuilder builder)
        {
            // The validator makes Validate() in SaveEnrollment check the data annotations on
            // Enrollment, and the summary lists any messages it produces.
            builder.OpenComponent<DataAnnotationsValidator>(28);
            builder.CloseComponent();
            builder.OpenComponent<ValidationSummary>(30);
            builder.CloseComponent();

            builder.OpenComponent<StackedEditField>(32);
            builder.AddComponentParameter(33, "Label", "Plan");
            builder.AddAttribute(34, "ChildContent", new RenderFragment(BuildPlanField));
            builder.CloseComponent();

            // The intake source field is built only when the matched plan has at least one source;
            // a null or empty list leaves it out.
            if (selectedBenefitPlan?.IntakeSources != null && selectedBenefitPlan.IntakeSources.Count > 0)
            {
                builder.OpenComponent<StackedEditField>(40);
                builder.AddComponentParameter(41, "Label", "Intake Source");
                builder.AddAttribute(42, "ChildContent", new RenderFragment(BuildIntakeSourceField));
                builder.CloseComponent();
            }

            builder.OpenComponent<StackedEditField>(51);
            builder.AddComponentParameter(52, "Label", "External ID");
            builder.AddAttribute(53, "ChildContent", new RenderFragment(BuildExternalIdField));
            builder.CloseComponent();

            builder.OpenComponent<StackedEditField>(60);
            builder.AddComponentParameter(61, "Label", "NFLOC Door");
            // Unlike the plan-based fields, the NFLOC fields are always built and hidden through
            // Visible when Settings.IsPace() is true.
            builder.AddComponentParameter(62, "Visible", !StateService.Settings.IsPace());
            builder.AddAttribute(63, "ChildContent", new RenderFragment(BuildNflocDoorField));
            builder.CloseComponent();

            builder.OpenComponent<StackedEditField>(72);
            builder.AddComponentParameter(73, "Label", "NFLOC Expires Date");
            builder.AddComponentParameter(74, "Visible", !StateService.Settings.IsPace());
            builder.AddAttribute(75, "ChildContent", new RenderFragment(BuildNflocExpirationField));
            builder.CloseComponent();

            // Primary diagnosis shows only when the matched plan has EnablePrimaryDiagnosis set.
            if (selectedBenefitPlan != null && selectedBenefitPlan.EnablePrimaryDiagnosis)
            {
                builder.OpenComponent<StackedEditField>(82);
                builder.AddComponentParameter(83, "Label", "Primary Diagnosis");
                builder.AddAttribute(84, "ChildContent", new RenderFragment(BuildPrimaryDiagnosisField));
                builder.CloseComponent();
            }

            builder.OpenComponent<StackedEditField>(88);
            builder.AddComponentParameter(89, "Label", "Notes");
            builder.AddAttribute(90, "ChildContent", new RenderFragment(BuildNotesField));
            builder.CloseComponent();
        }

        private void BuildPlanField(RenderTreeBuilder builder)
        {
            // A new enrollment gets an editable plan picker. An existing one shows only the plan
            // name as text, which needs BenefitPlan to be non-null.
            if (Enrollment.IsNew)
            {
                builder.OpenComponent<PlanSelect>(35);
                // UpdateSelectedPlan re-reads Enrollment.BenefitPlan, so it sees the new choice
                // only once PlanChanged below has stored it.
                builder.AddComponentParameter(36, "PlanChangedCallback", EventCallback.Factory.Create(this, UpdateSelectedPlan));
                builder.AddComponentParameter(37, "Plan", Enrollment.BenefitPlan);
                builder.AddComponentParameter(38, "PlanChanged", EventCallback.Factory.Create<BenefitPlanInfo>(this, value => Enrollment.BenefitPlan = value));
                builder.CloseComponent();
                return;
            }

            builder.AddContent(39, Enrollment.BenefitPlan.Name);
        }

        private void BuildIntakeSourceField(RenderTreeBuilder builder)
        {
            // TextField and ValueField are both Name, so Enrollment.IntakeSource stores the chosen
            // source's name string, not the object.
            builder.OpenComponent<TelerikDropDownList<IntakeSource, string>>(43);
            builder.AddComponentParameter(44, "Class", "garmelin-dropdownlist");
            builder.AddComponentParameter(45, "Data", selectedBenefitPlan.IntakeSources);
            builder.AddComponentParameter(46, "TextField", "Name");
            builder.AddComponentParameter(47, "ValueField", "Name");
            builder.AddComponentParameter(48, "Value", Enrollment.IntakeSource);
            builder.AddComponentParameter(49, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Enrollment.IntakeSource = value));
            // The ValueExpression ties the input to the EditForm's field identifier for
            // Enrollment.IntakeSource so validation can track it.
            builder.AddComponentParameter(50, "ValueExpression", (Expression<Func<string>>)(() => Enrollment.IntakeSource));
            builder.CloseComponent();
        }

        private void BuildExternalIdField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikTextBox>(54);
            builder.AddComponentParameter(55, "Class", "garmelin-textbox");
            builder.AddComponentParameter(56, "Value", Enrollment.ExternalId);
            builder.AddComponentParameter(57, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Enrollment.ExternalId = value));
            builder.AddComponentParameter(58, "ValueExpression", (Expression<Func<string>>)(() => Enrollment.ExternalId));
            builder.CloseComponent();
        }

        private void BuildNflocDoorField(RenderTreeBuilder builder)
        {
            // Fixed choices "1" through "8", stored on the enrollment as strings.
            string[] doors = { "1", "2", "3", "4", "5", "6", "7", "8" };

            builder.OpenComponent<TelerikDropDownList<string, string>>(64);
            builder.AddComponentParameter(65, "Class", "garmelin-dropdownlist");
            builder.AddComponentParameter(66, "Data", doors);
            builder.AddComponentParameter(67, "Width", "80px");
            builder.AddComponentParameter(68, "Value", Enrollment.NflocDoor);
            builder.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Enrollment.NflocDoor = value));
            builder.AddComponentParameter(70, "ValueExpression", (Expression<Func<string>>)(() => Enrollment.NflocDoor));
            builder.CloseComponent();
        }

        private void BuildNflocExpirationField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikDatePicker<DateTime?>>(76);
            builder.AddComponentParameter(77, "Class", "garmelin-datepicker");
            // The upper limit is three years after the current local date and is worked out again
            // on each render.
            builder.AddComponentParameter(78, "Max", DateTime.Today.AddYears(3));
            builder.AddComponentParameter(79, "Value", Enrollment.NflocExpirationDate);
            builder.AddComponentParameter(80, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => Enrollment.NflocExpirationDate = value));
            builder.AddComponentParameter(81, "ValueExpression", (Expression<Func<DateTime?>>)(() => Enrollment.NflocExpirationDate));
            builder.CloseComponent();
        }

        private void BuildPrimaryDiagnosisField(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DiagnosisCodeSelect>(85);
            builder.AddComponentParameter(86, "DiagnosisCode", Enrollment.PrimaryDiagnosis);
            // The chosen code description object is assigned directly to
            // Enrollment.PrimaryDiagnosis.
            builder.AddComponentParameter(87, "DiagnosisCodeChanged", EventCallback.Factory.Create<DiagnosisCodeDescription>(this, value => Enrollment.PrimaryDiagnosis = value));
            builder.CloseComponent();
        }

        private void BuildNotesField(RenderTreeBuilder builder)
        {
            // The span stretches the text area across the full width of the window.
            builder.OpenElement(91, "span");
            builder.AddAttribute(92, "class");
            builder.AddAttribute(93, "style", "width:100%;");
            builder.OpenComponent<TelerikTextArea>(94);
            builder.AddComponentParameter(95, "class", "garmelin-textarea");
            builder.AddComponentParameter(96, "Value", Enrollment.Note);
            builder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Enrollment.Note = value));
            builder.AddComponentParameter(98, "ValueExpression", (Expression<Func<string>>)(() => Enrollment.Note));
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // The plan is resolved before the first render so the plan-dependent fields of an
            // existing enrollment show straight away.
            UpdateSelectedPlan();
            
            base.OnInitialized();
        }

        private void UpdateSelectedPlan()
        {
            // Find returns the first plan with a matching Id, or null when none matches.
            selectedBenefitPlan = StateService.Settings.BenefitPlanList.Find(p => p.Id == Enrollment.BenefitPlan?.Id);

            // Both flags are overwritten on every call, including at initialization, with no plan
            // match giving false. For example, a plan with EnableCareStatus true and
            // EnableMedicareIntegration false sets TrackCareStatus true and
            // EnableMedicareIntegration false.
            Enrollment.TrackCareStatus = selectedBenefitPlan?.EnableCareStatus ?? false;
            Enrollment.EnableMedicareIntegration = selectedBenefitPlan?.EnableMedicareIntegration ?? false;
            // Triggers a re-render so the conditional fields follow the newly matched plan.
            StateHasChanged();
        }

        private async Task CloseDialog()
        {
            // Close neither validates nor reverts edits already written into Enrollment.
            await ChangeCanceled.InvokeAsync();
        }

        private async Task SaveEnrollment()
        {
            // On failure the messages show in the ValidationSummary and ChangeConfirmed is not
            // raised.
            if (!editForm.EditContext.Validate()) return;

            await ChangeConfirmed.InvokeAsync();
        }

        private async Task DeleteEnrollment()
        {
            // The prompt includes the plan name. Declining returns without raising
            // DeleteConfirmed.
            if (!await Dialogs.ConfirmAsync($"Are you sure you want to delete the {Enrollment.BenefitPlan.Name} enrollment?", "Confirmation")) return;
                
            await DeleteConfirmed.InvokeAsync();
        }
    }
}
