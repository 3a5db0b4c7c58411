/*
 * Shows a member's medications in a sortable Telerik grid and edits them in modal windows, saving
 * each change by putting the whole MedicationList back through IApiService. OnParametersSetAsync
 * loads the list and the pharmacy and prescriber choices. Clicking a row or the add button sets
 * selectedMedication, which alone makes the edit window visible, and the form fields write
 * straight into that object. Save validates, adds the object to the list when it is new or an
 * adjustment, and puts the list; CloseWindow then clears all edit state and reloads from the API.
 * A stop-date window drives the adjust flow, a defaults window sets the list's default pharmacy,
 * and the arrow buttons reorder rows through odd Sequence numbers.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class MedicationGrid : MComponent
    {
        [Inject] private IApiService ApiService { get; set; }
        /// <summary>
        /// Loading only starts once a cascading Member is present. Its Id keys the list request,
        /// and it seeds the empty list built when the API returns none.
        /// </summary>
        [CascadingParameter] public Member Member { get; set; }
        [CascadingParameter] public DialogFactory Dialogs { get; set; }

        /// <summary>
        /// The rows the grid shows, re-evaluated on every read. WhereIf gets !showHistorical as its
        /// condition, with a predicate keeping medications that have no end date or end today or
        /// later. This is null until medicationList has loaded.
        /// </summary>
        private IEnumerable<Medication> Medications => medicationList?.Medications.WhereIf(!showHistorical, m => !m.EndDate.HasValue || m.EndDate >= DateTime.Today);
        /// <summary>
        /// The member's list as the API returned it. Every save puts this whole object, and
        /// CloseWindow replaces it with a freshly loaded copy.
        /// </summary>
        private MedicationList medicationList;
        /// <summary>
        /// Non-null exactly while the edit window is open, because that window's Visible is bound
        /// to it. For an existing row it is the grid item itself, so form edits change the list in
        /// place until the next reload.
        /// </summary>
        private Medication selectedMedication;
        /// <summary>
        /// Set only by CreateAdjustment. It holds the stopped medication behind an adjustment and
        /// drives the info banner at the top of the edit window; CloseWindow clears it.
        /// </summary>
        private Medication oldMedication;
        /// <summary>
        /// True for a medication started from the add button. It hides the trash and Adjust buttons
        /// and makes save add the object to the list.
        /// </summary>
        private bool addingNewMedication;
        private bool showHistorical;
        /// <summary>
        /// Guards SaveMedicationList, so a second click while a put is still being awaited does not
        /// run the save again.
        /// </summary>
        private bool saveInProgress;
        /// <summary>
        /// Set by Validate and reset by CloseWindow. These flags add the invalid class to the
        /// pharmacy and prescriber combo boxes.
        /// </summary>
        private bool missingPharmacy;
        private bool missingPrescriber;
        /// <summary>
        /// Marks that the selected medication is going through the Adjust flow. CloseStopDateWindow
        /// and CloseWindow clear it, and save uses it to add the new copy to the list.
        /// </summary>
        private bool isAdjustment;
        private bool showStopDateWindow;
        private bool showDefaultsWindow;

        private List<MedicationPharmacyModel> pharmacies;
        private List<MedicationPrescriberModel> prescribers;
        /// <summary>
        /// These are combo box values: either a known entry's Id, or the typed text when
        /// AllowCustom lets the user enter a name that is not in the list. The pharmacy value is
        /// shared by the edit window and the defaults window.
        /// </summary>
        private string selectedPharmacyId;
        private string selectedPrescriberId;

        private EditForm medicationForm;
        /// <summary>
        /// Captured after the grid first renders. SetGridSort needs it to read and replace the grid
        /// state.
        /// </summary>
        private TelerikGrid<Medication> medicationGrid;

        /// <summary>
        /// Builds the grid and three TelerikWindow components by hand. Sequence numbers are fixed
        /// per call site, so any added or moved call should get its own unique, stable number to
        /// keep Blazor's diffing correct.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card shadow");
            builder.OpenComponent<TelerikGrid<Medication>>(2);
            builder.AddComponentParameter(3, "Size", ThemeConstants.Grid.Size.Small);
            // Medications is re-read on each render, so toggling showHistorical or reloading the
            // list changes the rows without further code.
            builder.AddComponentParameter(4, "Data", Medications);
            builder.AddComponentParameter(5, "Sortable", true);
            builder.AddComponentParameter(6, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectMedication));
            // OnStateInit supplies the first sort, which is by Sequence.
            builder.AddComponentParameter(7, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<Medication>>(this, InitializeMedicationGrid));
            builder.AddComponentParameter(8, "Class", "no-scroll");
            builder.AddComponentParameter(9, "EnableLoaderContainer", false);
            builder.AddComponentParameter(10, "GridToolBarTemplate", (RenderFragment)(toolbar =>
            {
                toolbar.OpenComponent<Clickable>(11);
                // The toolbar field shows the list's default pharmacy, or a prompt when none is
                // set, and clicking it opens the defaults window.
                toolbar.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetDefaults));
                toolbar.AddComponentParameter(13, "ChildContent", (RenderFragment)(clickable =>
                {
                    clickable.OpenComponent<StackedField>(14);
                    clickable.AddComponentParameter(15, "ChildContent", (RenderFragment)(field =>
                    {
                        field.AddContent(16, medicationList?.DefaultPharmacy != null ? "Pharm: " + medicationList.DefaultPharmacy : "Pharm: select...");
                    }));
                    clickable.CloseComponent();
                }));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(17, "<span class=\"k-toolbar-spacer\"></span>");
                toolbar.OpenComponent<GridSearchBox>(18);
                toolbar.AddComponentParameter(19, "Class", "grid-search-box garmelin-textbox");
                toolbar.AddComponentParameter(20, "Width", "250px");
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(21, "&nbsp;");
                toolbar.OpenComponent<TelerikCheckBox<bool>>(22);
                toolbar.AddComponentParameter(23, "Id", "showHistoricalCheckbox");
                // OnChange re-sorts the grid through SetGridSort. SetGridSort reads
                // showHistorical, which ValueChanged keeps current.
                toolbar.AddComponentParameter(24, "OnChange", EventCallback.Factory.Create<object>(this, SetGridSort));
                toolbar.AddComponentParameter(25, "Value", showHistorical);
                toolbar.AddComponentParameter(26, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { showHistorical = value; }));
                toolbar.AddComponentParameter(27, "ValueExpression", (Expression<Func<bool>>)(() => showHistorical));
                toolbar.CloseComponent();
                toolbar.AddMarkupContent(29, "<label for=\"showHistoricalCheckbox\">&nbsp;show historical</label>");
                toolbar.OpenComponent<MButton>(30);
                // Starts a new, empty medication. The button receives the Medications area and Add
                // access level.
                toolbar.AddComponentParameter(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewMedication));
                toolbar.AddComponentParameter(32, "Icon", SvgIcon.Plus);
                toolbar.AddComponentParameter(33, "Class", "float-end");
                toolbar.AddComponentParameter(34, "Area", (SecureArea?)SecureArea.Medications);
                toolbar.AddComponentParameter(35, "Access", (AccessLevel?)AccessLevel.Add);
                toolbar.CloseComponent();
            }));
            builder.AddComponentParameter(36, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(37);
                columns.AddComponentParameter(38, "Title", "Medication");
                columns.AddComponentParameter(39, "Field", "Name");
                // Rows whose end date is already past get the line-through class in this column
                // and in the SIG and Comments columns. The Date and Purpose columns keep plain
                // text.
                columns.AddComponentParameter(40, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCellRender);
                columns.AddComponentParameter(41, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var medication = (Medication)context;
                    cell.AddContent(42, medication.Name);
                    if (medication.HerbalSupplement)
                    {
                        cell.AddContent(43, " (Herb/Supp)");
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(45);
                columns.AddComponentParameter(46, "Title", "SIG");
                columns.AddComponentParameter(47, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCellRender);
                columns.AddComponentParameter(48, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var medication = (Medication)context;
                    // The prescriber and pharmacy names go into a hover title on the SIG text
                    // rather than into their own columns.
                    var title = "Presciber: " + medication.Prescriber + "  Pharmacy: " + medication.Pharmacy;
                    cell.OpenElement(49, "span");
                    cell.AddAttribute(50, "title", title);
                    // Joins dose, unit, route and frequency, using each enum value's display name,
                    // and then appends PRN when it is set.
                    cell.AddContent(51, $"{medication.Dose} {Extensions.GetDisplayName<DoseUnit>(medication.DoseUnit)}, {Extensions.GetDisplayName<MedicationRoute>(medication.Route)}, {Extensions.GetDisplayName<MedicationFrequency>(medication.Frequency)}");
                    if (medication.Prn)
                    {
                        cell.AddMarkupContent(52, "<span>, PRN</span>");
                    }
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(54);
                columns.AddComponentParameter(55, "Title", "Date");
                columns.AddComponentParameter(56, "Field", "StartDate");
                columns.AddComponentParameter(57, "Width", "120px");
                columns.AddComponentParameter(58, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var medication = (Medication)context;
                    // With no end date, only the start date shows. Otherwise both dates show as a
                    // range in short month/day/year form.
                    if (!medication.EndDate.HasValue)
                    {
                        cell.OpenElement(59, "span");
                        cell.AddContent(60, medication.StartDate.ToString("M/d/yy"));
                        cell.CloseElement();
                    }
                    else
                    {
                        cell.OpenElement(61, "span");
                        cell.AddContent(62, $"{medication.StartDate:M/d/yy} - {medication.EndDate.Value:M/d/yy}");
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(64);
                columns.AddComponentParameter(65, "Field", "Purpose");
                columns.AddComponentParameter(66, "Width", "130px");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(68);
                columns.AddComponentParameter(69, "Field", "Comments");
                columns.AddComponentParameter(70, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCellRender);
                columns.AddComponentParameter(71, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var medication = (Medication)context;
                    // Only the submission with the latest AssessmentDate counts. An error on it
                    // adds a warning icon whose tooltip holds the error's description, and a null
                    // SubmissionInfos leaves plain comments.
                    var submissionInfo = medication.SubmissionInfos?.OrderByDescending(i => i.AssessmentDate).FirstOrDefault();
                    cell.AddContent(72, medication.Comments);
                    if (submissionInfo?.Error != null)
                    {
                        cell.AddMarkupContent(73, "<br>");
                        cell.OpenElement(74, "span");
                        cell.AddAttribute(75, "title", "Clearinghouse Submission Error: " + MemberExtensions.GetSubmissionErrorDescription(submissionInfo.Error));
                        cell.OpenComponent<TelerikSvgIcon>(76);
                        cell.AddComponentParameter(77, "Icon", SvgIcon.ExclamationCircle);
                        cell.AddComponentParameter(78, "Class", "float-end");
                        cell.CloseComponent();
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridCommandColumn>(80);
                columns.AddComponentParameter(81, "Width", "85px");
                // The reorder column shows only with read permission on medications. The arrow
                // buttons inside it are wrapped in Secure with the Medications area and Edit
                // access.
                columns.AddComponentParameter(82, "Visible", (bool?)StateService.HasPermission(SecureArea.Medications, AccessLevel.Read));
                columns.AddComponentParameter(83, "ChildContent", (RenderFragment<object>)(context => command =>
                {
                    command.OpenComponent<Secure>(84);
                    command.AddComponentParameter(85, "Area", SecureArea.Medications);
                    command.AddComponentParameter(86, "Access", AccessLevel.Edit);
                    command.AddComponentParameter(87, "ChildContent", (RenderFragment)(secure =>
                    {
                        secure.OpenComponent<GridCommandButton>(88);
                        secure.AddComponentParameter(89, "Icon", SvgIcon.ArrowUp);
                        // Both arrows are disabled while historical rows are shown, so reordering
                        // only runs on the current rows that Medications yields.
                        secure.AddComponentParameter(90, "Enabled", !showHistorical);
                        secure.AddComponentParameter(91, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, MoveMedicationUp));
                        secure.CloseComponent();
                        secure.OpenComponent<GridCommandButton>(93);
                        secure.AddComponentParameter(94, "Icon", SvgIcon.ArrowDown);
                        secure.AddComponentParameter(95, "Enabled", !showHistorical);
                        secure.AddComponentParameter(96, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, MoveMedicationDown));
                        secure.CloseComponent();
                    }));
                    command.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.AddComponentReferenceCapture(97, grid => medicationGrid = (TelerikGrid<Medication>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenComponent<TelerikWindow>(99);
            // The edit window is open whenever a medication is selected. Clearing
            // selectedMedication is how every path in this class closes it.
            builder.AddComponentParameter(100, "Visible", selectedMedication != null);
            builder.AddComponentParameter(101, "Draggable", false);
            builder.AddComponentParameter(102, "Modal", true);
            builder.AddComponentParameter(103, "Width", "95%");
            builder.AddComponentParameter(104, "Height", "95%");
            builder.AddComponentParameter(105, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddContent(106, "Medication");
            }));
            builder.AddComponentParameter(107, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(108);
                actions.AddComponentParameter(109, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteMedication));
                actions.AddComponentParameter(110, "Icon", SvgIcon.Trash);
                // The trash action is hidden for users without delete permission and for a
                // medication that has not yet been added to the list.
                actions.AddComponentParameter(111, "Hidden", !StateService.HasPermission(SecureArea.Medications, AccessLevel.Delete) || addingNewMedication);
                actions.CloseComponent();
                actions.OpenComponent<WindowAction>(113);
                actions.AddComponentParameter(114, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveMedicationList));
                actions.AddComponentParameter(115, "Icon", SvgIcon.Save);
                actions.AddComponentParameter(116, "Hidden", !StateService.HasPermission(SecureArea.Medications, AccessLevel.Edit));
                actions.CloseComponent();
                actions.OpenComponent<WindowAction>(118);
                // Closing drops unsaved edits. CloseWindow reloads the list from the API, and the
                // edited object belonged to the old list.
                actions.AddComponentParameter(119, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseWindow));
                actions.AddComponentParameter(120, "Icon", SvgIcon.X);
                actions.CloseComponent();
            }));
            builder.AddComponentParameter(121, "WindowContent", (RenderFragment)(content =>
            {
                // The banner appears after CreateAdjustment and reads oldMedication.EndDate.Value.
                // AdjustMedication sets that end date to today, and the stop-date window may
                // change it.
                if (oldMedication != null)
                {
                    content.OpenElement(122, "div");
                    content.AddAttribute(123, "class", "alert alert-info");
                    content.AddAttribute(124, "style", "line-height: 2;");
                    content.AddContent(125, "This medication is an adjustment of \"");
                    content.AddContent(126, oldMedication.Name);
                    content.AddContent(127, " ");
                    content.AddContent(128, (object)oldMedication.Dose);
                    content.AddContent(129, " ");
                    content.AddContent(130, Extensions.GetDisplayName<DoseUnit>(oldMedication.DoseUnit));
                    content.AddContent(131, ", ");
                    content.AddContent(132, Extensions.GetDisplayName<MedicationFrequency>(oldMedication.Frequency));
                    content.AddContent(133, "\", stopped as of ");
                    content.AddContent(134, oldMedication.EndDate.Value.ToString("M/d/yyyy"));
                    content.AddContent(135, ".");
                    content.CloseElement();
                }
                content.OpenComponent<EditForm>(136);
                // The form's model is selectedMedication, so DataAnnotationsValidator checks that
                // object's annotations when Validate calls EditContext.Validate.
                content.AddComponentParameter(137, "Model", selectedMedication);
                content.AddAttribute(138, "autocomplete", "off");
                content.AddComponentParameter(139, "ChildContent", (RenderFragment<EditContext>)(editContext => form =>
                {
                    form.OpenComponent<DataAnnotationsValidator>(140);
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(142);
                    form.AddComponentParameter(143, "Label", "Name");
                    form.AddComponentParameter(144, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikTextBox>(145);
                        field.AddComponentParameter(146, "Class", "garmelin-textbox");
                        field.AddComponentParameter(147, "Width", "300px");
                        field.AddComponentParameter(148, "Value", selectedMedication.Name);
                        field.AddComponentParameter(149, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedMedication.Name = value; }));
                        field.AddComponentParameter(150, "ValueExpression", (Expression<Func<string>>)(() => selectedMedication.Name));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(152);
                    form.AddComponentParameter(153, "Label", "Date");
                    form.AddComponentParameter(154, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikDatePicker<DateTime>>(155);
                        field.AddComponentParameter(156, "Class", "garmelin-datepicker");
                        field.AddComponentParameter(157, "Value", selectedMedication.StartDate);
                        field.AddComponentParameter(158, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { selectedMedication.StartDate = value; }));
                        field.AddComponentParameter(159, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedMedication.StartDate));
                        field.CloseComponent();
                        // An open-ended medication offers Stop and Adjust. Once it has an end
                        // date, the buttons give way to an end-date picker whose Min is the start
                        // date, so an earlier end cannot be picked there.
                        if (!selectedMedication.EndDate.HasValue)
                        {
                            field.OpenComponent<TelerikButton>(160);
                            // Stop only sets EndDate to today in memory. The next render swaps in
                            // the end-date picker, and nothing is stored until Save.
                            field.AddComponentParameter(161, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, StopMedication));
                            field.AddComponentParameter(162, "Icon", SvgIcon.Cancel);
                            field.AddComponentParameter(163, "ButtonType", ButtonType.Button);
                            field.AddComponentParameter(164, "ChildContent", (RenderFragment)(button =>
                            {
                                button.AddContent(165, "Stop");
                            }));
                            field.CloseComponent();
                            field.OpenComponent<TelerikButton>(167);
                            field.AddComponentParameter(168, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AdjustMedication));
                            field.AddComponentParameter(169, "Icon", SvgIcon.ArrowsSwap);
                            field.AddComponentParameter(170, "ButtonType", ButtonType.Button);
                            // Adjust is hidden for a new medication, so only rows already in the
                            // list can be adjusted.
                            field.AddComponentParameter(171, "Visible", !addingNewMedication);
                            field.AddComponentParameter(172, "ChildContent", (RenderFragment)(button =>
                            {
                                button.AddContent(173, "Adjust");
                            }));
                            field.CloseComponent();
                        }
                        else
                        {
                            field.OpenComponent<TelerikSvgIcon>(174);
                            field.AddComponentParameter(175, "Icon", SvgIcon.ArrowRight);
                            field.CloseComponent();
                            field.OpenComponent<TelerikDatePicker<DateTime?>>(177);
                            field.AddComponentParameter(178, "Class", "garmelin-datepicker");
                            field.AddComponentParameter(179, "Min", selectedMedication.StartDate);
                            field.AddComponentParameter(180, "Value", selectedMedication.EndDate);
                            field.AddComponentParameter(181, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { selectedMedication.EndDate = value; }));
                            field.AddComponentParameter(182, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedMedication.EndDate));
                            field.CloseComponent();
                        }
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(184);
                    form.AddComponentParameter(185, "Label", "Dosage");
                    form.AddComponentParameter(186, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikNumericTextBox<decimal?>>(187);
                        field.AddComponentParameter(188, "Class", "garmelin-textbox");
                        field.AddComponentParameter(189, "Width", "100px");
                        // The minimum keeps any entered dose at 0.01 or more. Dose stays nullable,
                        // and CreateAdjustment sets it back to null.
                        field.AddComponentParameter(190, "Min", (decimal?)0.01m);
                        field.AddComponentParameter(191, "Value", selectedMedication.Dose);
                        field.AddComponentParameter(192, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { selectedMedication.Dose = value; }));
                        field.AddComponentParameter(193, "ValueExpression", (Expression<Func<decimal?>>)(() => selectedMedication.Dose));
                        field.CloseComponent();
                        field.OpenComponent<TelerikDropDownList<Extensions.EnumModel<DoseUnit>, DoseUnit?>>(195);
                        field.AddComponentParameter(196, "Class", "garmelin-dropdownlist");
                        field.AddComponentParameter(197, "Data", Extensions.GetEnumModels<DoseUnit>(true));
                        field.AddComponentParameter(198, "TextField", "DisplayField");
                        field.AddComponentParameter(199, "ValueField", "ValueField");
                        field.AddComponentParameter(200, "Width", "200px");
                        field.AddComponentParameter(201, "Value", selectedMedication.DoseUnit);
                        field.AddComponentParameter(202, "ValueChanged", EventCallback.Factory.Create<DoseUnit?>(this, value => { selectedMedication.DoseUnit = value; }));
                        field.AddComponentParameter(203, "ValueExpression", (Expression<Func<DoseUnit?>>)(() => selectedMedication.DoseUnit));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(205);
                    form.AddComponentParameter(206, "Label", "Route");
                    form.AddComponentParameter(207, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikDropDownList<Extensions.EnumModel<MedicationRoute>, MedicationRoute?>>(208);
                        field.AddComponentParameter(209, "Class", "garmelin-dropdownlist");
                        field.AddComponentParameter(210, "Data", Extensions.GetEnumModels<MedicationRoute>(true));
                        field.AddComponentParameter(211, "TextField", "DisplayField");
                        field.AddComponentParameter(212, "ValueField", "ValueField");
                        field.AddComponentParameter(213, "Width", "200px");
                        field.AddComponentParameter(214, "Value", selectedMedication.Route);
                        field.AddComponentParameter(215, "ValueChanged", EventCallback.Factory.Create<MedicationRoute?>(this, value => { selectedMedication.Route = value; }));
                        field.AddComponentParameter(216, "ValueExpression", (Expression<Func<MedicationRoute?>>)(() => selectedMedication.Route));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(218);
                    form.AddComponentParameter(219, "Label", "Frequency");
                    form.AddComponentParameter(220, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikDropDownList<Extensions.EnumModel<MedicationFrequency>, MedicationFrequency?>>(221);
                        field.AddComponentParameter(222, "Class", "garmelin-dropdownlist");
                        field.AddComponentParameter(223, "Data", Extensions.GetEnumModels<MedicationFrequency>(true));
                        field.AddComponentParameter(224, "TextField", "DisplayField");
                        field.AddComponentParameter(225, "ValueField", "ValueField");
                        field.AddComponentParameter(226, "Width", "200px");
                        field.AddComponentParameter(227, "Value", selectedMedication.Frequency);
                        field.AddComponentParameter(228, "ValueChanged", EventCallback.Factory.Create<MedicationFrequency?>(this, value => { selectedMedication.Frequency = value; }));
                        field.AddComponentParameter(229, "ValueExpression", (Expression<Func<MedicationFrequency?>>)(() => selectedMedication.Frequency));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(231);
                    form.AddComponentParameter(232, "Label", "PRN");
                    form.AddComponentParameter(233, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<YesNoButton>(234);
                        field.AddComponentParameter(235, "YesNo", selectedMedication.Prn);
                        field.AddComponentParameter(236, "YesNoChanged", EventCallback.Factory.Create<bool>(this, value => { selectedMedication.Prn = value; }));
                        field.CloseComponent();
                        // The last PRN dose date shows only while PRN is yes. Switching PRN off
                        // hides the picker but leaves any stored date on the medication.
                        if (selectedMedication.Prn)
                        {
                            field.OpenComponent<TelerikDatePicker<DateTime?>>(237);
                            field.AddComponentParameter(238, "Class", "garmelin-datepicker");
                            field.AddComponentParameter(239, "Value", selectedMedication.LastPrnDoseDate);
                            field.AddComponentParameter(240, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { selectedMedication.LastPrnDoseDate = value; }));
                            field.AddComponentParameter(241, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedMedication.LastPrnDoseDate));
                            field.CloseComponent();
                        }
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(243);
                    form.AddComponentParameter(244, "Label", "Herbal/Supplement");
                    form.AddComponentParameter(245, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<YesNoButton>(246);
                        field.AddComponentParameter(247, "YesNo", selectedMedication.HerbalSupplement);
                        field.AddComponentParameter(248, "YesNoChanged", EventCallback.Factory.Create<bool>(this, value => { selectedMedication.HerbalSupplement = value; }));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(250);
                    form.AddComponentParameter(251, "Label", "Purpose");
                    form.AddComponentParameter(252, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikTextBox>(253);
                        field.AddComponentParameter(254, "Class", "garmelin-textbox");
                        field.AddComponentParameter(255, "Width", "400px");
                        field.AddComponentParameter(256, "Value", selectedMedication.Purpose);
                        field.AddComponentParameter(257, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedMedication.Purpose = value; }));
                        field.AddComponentParameter(258, "ValueExpression", (Expression<Func<string>>)(() => selectedMedication.Purpose));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(260);
                    form.AddComponentParameter(261, "Label", "Prescriber");
                    form.AddComponentParameter(262, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikComboBox<MedicationPrescriberModel, string>>(263);
                        field.AddComponentParameter(264, "Data", prescribers);
                        field.AddComponentParameter(265, "Placeholder", "type to search...");
                        // Filtering waits for 500 ms without typing. AllowCustom lets free text
                        // through, which SelectPrescriber then stores as the prescriber name.
                        field.AddComponentParameter(266, "DebounceDelay", 500);
                        field.AddComponentParameter(267, "TextField", "Name");
                        field.AddComponentParameter(268, "ValueField", "Id");
                        field.AddComponentParameter(269, "Filterable", true);
                        field.AddComponentParameter(270, "FilterOperator", StringFilterOperator.Contains);
                        field.AddComponentParameter(271, "Width", "400px");
                        field.AddComponentParameter(272, "AllowCustom", true);
                        // The box turns red after a save attempt when the medication's Prescriber
                        // name is empty.
                        field.AddComponentParameter(273, "Class", missingPrescriber ? "garmelin-textbox invalid" : "garmelin-textbox");
                        field.AddComponentParameter(274, "ShowClearButton", false);
                        // OnChange copies the choice into the medication. ValueChanged alone only
                        // updates selectedPrescriberId, and Validate does not check that value.
                        field.AddComponentParameter(275, "OnChange", EventCallback.Factory.Create<object>(this, SelectPrescriber));
                        field.AddComponentParameter(276, "Value", selectedPrescriberId);
                        field.AddComponentParameter(277, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedPrescriberId = value; }));
                        field.AddComponentParameter(278, "ValueExpression", (Expression<Func<string>>)(() => selectedPrescriberId));
                        field.AddComponentParameter(279, "ItemTemplate", (RenderFragment<MedicationPrescriberModel>)(prescriber => item =>
                        {
                            item.AddContent(280, prescriber.NameStreetCityPhone);
                        }));
                        field.AddComponentParameter(281, "NoDataTemplate", (RenderFragment)(noData =>
                        {
                            noData.AddMarkupContent(282, "<label>type to search...</label>");
                        }));
                        field.CloseComponent();
                        // The address and phone lines appear only when the linked prescriber
                        // record has an address line or a phone. A typed prescriber has no
                        // PrescriberInfo and shows neither.
                        if (selectedMedication.PrescriberInfo?.Address?.Address1 != null || selectedMedication.PrescriberInfo?.Phone != null)
                        {
                            field.AddMarkupContent(283, "<br>");
                            field.OpenElement(284, "div");
                            field.AddAttribute(285, "style", "padding-left:5px;");
                            field.OpenElement(286, "label");
                            field.AddContent(287, AddressExtensions.SummaryOneLine(selectedMedication.PrescriberInfo.Address));
                            field.AddMarkupContent(288, "<br>");
                            var phone = selectedMedication.PrescriberInfo.Phone;
                            // Phone formatting runs only for a non-null phone.
                            field.AddContent(289, phone == null ? null : Extensions.FormatAsPhone(phone));
                            field.CloseElement();
                            field.CloseElement();
                        }
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(291);
                    form.AddComponentParameter(292, "Label", "Pharmacy");
                    form.AddComponentParameter(293, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikComboBox<MedicationPharmacyModel, string>>(294);
                        field.AddComponentParameter(295, "Data", pharmacies);
                        field.AddComponentParameter(296, "Placeholder", "type to search...");
                        field.AddComponentParameter(297, "DebounceDelay", 500);
                        field.AddComponentParameter(298, "TextField", "Name");
                        field.AddComponentParameter(299, "ValueField", "Id");
                        field.AddComponentParameter(300, "Filterable", true);
                        field.AddComponentParameter(301, "FilterOperator", StringFilterOperator.Contains);
                        field.AddComponentParameter(302, "Width", "400px");
                        field.AddComponentParameter(303, "AllowCustom", true);
                        field.AddComponentParameter(304, "Class", missingPharmacy ? "garmelin-textbox invalid" : "garmelin-textbox");
                        field.AddComponentParameter(305, "ShowClearButton", false);
                        // This follows the prescriber pattern. SelectPharmacy turns the combo
                        // value into the Pharmacy name and PharmacyInfo, and Validate then checks
                        // that name.
                        field.AddComponentParameter(306, "OnChange", EventCallback.Factory.Create<object>(this, SelectPharmacy));
                        field.AddComponentParameter(307, "Value", selectedPharmacyId);
                        field.AddComponentParameter(308, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedPharmacyId = value; }));
                        field.AddComponentParameter(309, "ValueExpression", (Expression<Func<string>>)(() => selectedPharmacyId));
                        field.AddComponentParameter(310, "ItemTemplate", (RenderFragment<MedicationPharmacyModel>)(pharmacy => item =>
                        {
                            item.AddContent(311, pharmacy.NameStreetCityPhone);
                        }));
                        field.AddComponentParameter(312, "NoDataTemplate", (RenderFragment)(noData =>
                        {
                            noData.AddMarkupContent(313, "<label>type to search...</label>");
                        }));
                        field.CloseComponent();
                        if (selectedMedication.PharmacyInfo?.Address?.Address1 != null || selectedMedication.PharmacyInfo?.Phone != null)
                        {
                            field.AddMarkupContent(314, "<br>");
                            field.OpenElement(315, "div");
                            field.AddAttribute(316, "style", "padding-left:5px;");
                            field.OpenElement(317, "label");
                            field.AddContent(318, AddressExtensions.SummaryOneLine(selectedMedication.PharmacyInfo.Address));
                            field.AddMarkupContent(319, "<br>");
                            var phone = selectedMedication.PharmacyInfo.Phone;
                            field.AddContent(320, phone == null ? null : Extensions.FormatAsPhone(phone));
                            field.CloseElement();
                            field.CloseElement();
                        }
                    }));
                    form.CloseComponent();

                    form.OpenComponent<StackedEditField>(322);
                    form.AddComponentParameter(323, "Label", "Comments");
                    form.AddComponentParameter(324, "ChildContent", (RenderFragment)(field =>
                    {
                        field.OpenComponent<TelerikTextBox>(325);
                        field.AddComponentParameter(326, "Class", "garmelin-textbox");
                        field.AddComponentParameter(327, "Width", "400px");
                        field.AddComponentParameter(328, "Value", selectedMedication.Comments);
                        field.AddComponentParameter(329, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedMedication.Comments = value; }));
                        field.AddComponentParameter(330, "ValueExpression", (Expression<Func<string>>)(() => selectedMedication.Comments));
                        field.CloseComponent();
                    }));
                    form.CloseComponent();

                    // Picks the latest submission by AssessmentDate. The field is not visible when
                    // there is none, and the null-conditional reads keep the fragment from failing
                    // in that case. The red error block appears only when that submission carries
                    // an error.
                    var currentSubmissionInfo = selectedMedication.SubmissionInfos?.OrderByDescending(i => i.AssessmentDate).FirstOrDefault();
                    form.OpenComponent<StackedEditField>(331);
                    form.AddComponentParameter(332, "Label", "Clearinghouse Submission");
                    form.AddComponentParameter(333, "Visible", currentSubmissionInfo != null);
                    form.AddComponentParameter(334, "ChildContent", (RenderFragment)(field =>
                    {
                        field.AddContent(335, "Assessment Date: " + currentSubmissionInfo?.AssessmentDate.ToString("M/d/yyyy"));
                        if (currentSubmissionInfo?.Error != null)
                        {
                            field.OpenElement(336, "div");
                            field.AddAttribute(337, "title", MemberExtensions.GetSubmissionErrorDescription(currentSubmissionInfo.Error));
                            field.AddAttribute(338, "class", "block-red");
                            field.AddAttribute(339, "style", "width:50px");
                            field.AddContent(340, currentSubmissionInfo.Error);
                            field.CloseElement();
                        }
                    }));
                    form.CloseComponent();
                }));
                content.AddComponentReferenceCapture(341, form => medicationForm = (EditForm)form);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TelerikWindow>(343);
            // The stop-date window opens from AdjustMedication, which has already set EndDate to
            // today. The picker here edits that same EndDate, and its minimum is the start date.
            builder.AddComponentParameter(344, "Visible", showStopDateWindow);
            builder.AddComponentParameter(345, "Draggable", false);
            builder.AddComponentParameter(346, "Modal", true);
            builder.AddComponentParameter(347, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddContent(348, "Enter Stop Date");
            }));
            builder.AddComponentParameter(349, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(350);
                actions.AddComponentParameter(351, "Name", "Close");
                // Close cancels the adjustment. CloseStopDateWindow clears isAdjustment and the
                // tentative end date.
                actions.AddComponentParameter(352, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseStopDateWindow));
                actions.CloseComponent();
            }));
            builder.AddComponentParameter(353, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<StackedEditField>(354);
                content.AddComponentParameter(355, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<TelerikDatePicker<DateTime?>>(356);
                    field.AddComponentParameter(357, "Class", "garmelin-datepicker");
                    field.AddComponentParameter(358, "Min", selectedMedication.StartDate);
                    field.AddComponentParameter(359, "Value", selectedMedication.EndDate);
                    field.AddComponentParameter(360, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { selectedMedication.EndDate = value; }));
                    field.AddComponentParameter(361, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedMedication.EndDate));
                    field.CloseComponent();
                    field.OpenComponent<TelerikButton>(363);
                    field.AddComponentParameter(364, "Icon", SvgIcon.Check);
                    // Ok runs CreateAdjustment, which swaps in the new medication and keeps the
                    // stopped one as oldMedication.
                    field.AddComponentParameter(365, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAdjustment));
                    field.AddComponentParameter(366, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddContent(367, "Ok");
                    }));
                    field.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TelerikWindow>(369);
            // The defaults window's pharmacy combo shares selectedPharmacyId with the edit window.
            // SetDefaults fills it in and CloseDefaultsWindow clears it.
            builder.AddComponentParameter(370, "Visible", showDefaultsWindow);
            builder.AddComponentParameter(371, "Draggable", false);
            builder.AddComponentParameter(372, "Modal", true);
            builder.AddComponentParameter(373, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddContent(374, "Set Defaults");
            }));
            builder.AddComponentParameter(375, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(376);
                actions.AddComponentParameter(377, "Name", "Close");
                actions.AddComponentParameter(378, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDefaultsWindow));
                actions.CloseComponent();
            }));
            builder.AddComponentParameter(379, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<StackedEditField>(380);
                content.AddComponentParameter(381, "Label", "Pharmacy");
                content.AddComponentParameter(382, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<TelerikComboBox<MedicationPharmacyModel, string>>(383);
                    field.AddComponentParameter(384, "Data", pharmacies);
                    field.AddComponentParameter(385, "Placeholder", "type to search...");
                    field.AddComponentParameter(386, "DebounceDelay", 500);
                    field.AddComponentParameter(387, "TextField", "Name");
                    field.AddComponentParameter(388, "ValueField", "Id");
                    field.AddComponentParameter(389, "Filterable", true);
                    field.AddComponentParameter(390, "FilterOperator", StringFilterOperator.Contains);
                    field.AddComponentParameter(391, "Width", "400px");
                    field.AddComponentParameter(392, "AllowCustom", true);
                    field.AddComponentParameter(393, "Class", "garmelin-textbox");
                    field.AddComponentParameter(394, "ShowClearButton", false);
                    // OnChange writes the default onto medicationList. That default only reaches
                    // the API when the window closes.
                    field.AddComponentParameter(395, "OnChange", EventCallback.Factory.Create<object>(this, SelectDefaultPharmacy));
                    field.AddComponentParameter(396, "Value", selectedPharmacyId);
                    field.AddComponentParameter(397, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedPharmacyId = value; }));
                    field.AddComponentParameter(398, "ValueExpression", (Expression<Func<string>>)(() => selectedPharmacyId));
                    field.AddComponentParameter(399, "ItemTemplate", (RenderFragment<MedicationPharmacyModel>)(pharmacy => item =>
                    {
                        item.AddContent(400, pharmacy.NameStreetCityPhone);
                    }));
                    field.AddComponentParameter(401, "NoDataTemplate", (RenderFragment)(noData =>
                    {
                        noData.AddMarkupContent(402, "<label>type to search...</label>");
                    }));
                    field.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on each parameter set, including cascading parameter changes, and loads the list,
        /// pharmacies and prescribers one after another. With no Member, nothing is loaded and the
        /// previous data stays in place.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            if (Member != null)
            {
                await LoadMedicationList();
                await LoadPharmacies();
                await LoadPrescribers();
            }
        }

        private async Task LoadMedicationList()
        {
            // The member id is sent as the memberId parameter. A null result gives an empty list
            // tied to this member, so adding and saving still have a collection and a member to
            // work with.
            var parameters = new Dictionary<string, string> { { "memberId", Member.Id } };
            this.medicationList = await ApiService.GetAsync<MedicationList>(parameters) ?? new MedicationList 
                                                                                            { 
                                                                                                Member = new MemberInfo(Member), 
                                                                                                Medications = new ObservableCollection<Medication>() 
                                                                                            };
        }

        private void SelectMedication(GridRowClickEventArgs args)
        {
            // Editing an existing row makes the grid item itself the form model.
            addingNewMedication = false;
            selectedMedication = (Medication)args.Item;
            // Combo values prefer the linked record's Id and fall back to the stored name. This
            // matches how SelectPharmacy and SelectPrescriber keep a typed name when no Id
            // matches.
            selectedPharmacyId = selectedMedication.PharmacyInfo?.Id ?? selectedMedication.Pharmacy;
            selectedPrescriberId = selectedMedication.PrescriberInfo?.Id ?? selectedMedication.Prescriber;
        }

        private void SelectNewMedication()
        {
            // A new medication starts today and takes the list's default pharmacy, both the name
            // and the linked record. The prescriber is left empty, and CloseWindow has already
            // cleared its combo value.
            addingNewMedication = true;
            selectedMedication = new Medication
            {
                StartDate = DateTimeExtensions.Unspecified(DateTime.Today),
                Pharmacy = medicationList.DefaultPharmacy,
                PharmacyInfo = medicationList.DefaultPharmacyInfo,
            };
            selectedPharmacyId = medicationList.DefaultPharmacyInfo?.Id ?? medicationList.DefaultPharmacy;
        }

        /// <summary>
        /// Sequences are kept as odd numbers 1, 3, 5, and so on, and subtracting 3 lands the row
        /// between the two rows above it. For example, with A=1, B=3 and C=5, moving C up gives
        /// C=2, and renumbering in the order A, C, B yields A=1, C=3, B=5. The top row becomes -2,
        /// stays first and is renumbered back to 1.
        /// </summary>
        private async Task MoveMedicationUp(GridCommandEventArgs args)
        {
            ((Medication)args.Item).Sequence -= 3;
            ResetSequenceNumbers();
            await SetGridSort();
            // The reordered list is saved at once, without suppressing the success notification.
            _ = await ApiService.PutAsync(medicationList, suppressSuccessNotification: false);
        }

        /// <summary>
        /// Adding 3 moves the row just past its next neighbour. With A=1, B=3 and C=5, moving A
        /// down gives A=4, which orders the rows B, A, C and renumbers them to B=1, A=3, C=5. The
        /// bottom row only grows and stays last.
        /// </summary>
        private async Task MoveMedicationDown(GridCommandEventArgs args)
        {
            ((Medication)args.Item).Sequence += 3;
            ResetSequenceNumbers();
            await SetGridSort();
            _ = await ApiService.PutAsync(medicationList, suppressSuccessNotification: false);
        }

        /// <summary>
        /// Replaces any header sort the user picked with a single ascending sort: Status in the
        /// historical view, Sequence otherwise. It relies on medicationGrid having been captured by
        /// a render.
        /// </summary>
        private async Task SetGridSort()
        {
            var state = medicationGrid.GetState();
            state.SortDescriptors = new List<SortDescriptor>() {
                                        new SortDescriptor
                                        {
                                            Member = showHistorical ? "Status" : "Sequence",
                                            SortDirection = ListSortDirection.Ascending
                                        }
                                    };
            await medicationGrid.SetStateAsync(state);
        }

        /// <summary>
        /// Renumbers the rows Medications yields to 1, 3, 5, and so on, in their current Sequence
        /// order. OrderBy sorts the whole sequence before yielding its first item, so changing
        /// Sequence inside the loop does not disturb the order. It is also stable, so equal numbers
        /// keep their list order. Rows filtered out of Medications keep their old numbers.
        /// </summary>
        private void ResetSequenceNumbers()
        {
            var itemSequence = 1;
            foreach (var item in Medications.OrderBy(d => d.Sequence))
            {
                item.Sequence = itemSequence;
                itemSequence += 2;
            }
        }

        private void InitializeMedicationGrid(GridStateEventArgs<Medication> args)
        {
            // The first sort is Sequence ascending, the same order SetGridSort restores outside
            // the historical view.
            args.GridState = new GridState<Medication>
            {
                SortDescriptors = new List<SortDescriptor>() {
                    new SortDescriptor
                    {
                        Member = "Sequence", SortDirection = ListSortDirection.Ascending
                    }
                }
            };
        }

        /// <summary>
        /// Resets every piece of edit state so the window closes and the next open starts clean. It
        /// then reloads the list so the grid shows what the API holds.
        /// </summary>
        private async Task CloseWindow()
        {
            selectedPharmacyId = null;
            selectedPrescriberId = null;
            selectedMedication = null;
            missingPharmacy = false;
            missingPrescriber = false;
            isAdjustment = false;
            addingNewMedication = false;
            oldMedication = null;
            await LoadMedicationList();
        }

        private async Task DeleteMedication()
        {
            // selectedMedication is cleared before the confirmation, so the edit window is hidden
            // while the dialog shows, and it is restored if the user cancels.
            var deletingMedication = selectedMedication;
            selectedMedication = null;
            if (await Dialogs.ConfirmAsync("Are you sure you want to delete this medication?", "Delete Confirmation"))
            {
                // The removal is saved by putting the whole list without this medication, and
                // CloseWindow then reloads.
                medicationList.Medications.Remove(deletingMedication);
                _ = await ApiService.PutAsync(medicationList);
                await CloseWindow();
            }
            else
            {
                selectedMedication = deletingMedication;
            }
        }

        private void StopMedication()
        {
            selectedMedication.EndDate = DateTime.Today;
        }

        /// <summary>
        /// Starts the adjust flow by ending the medication today, tentatively, and opening the
        /// stop-date window to confirm or change that date.
        /// </summary>
        private void AdjustMedication()
        {
            isAdjustment = true;
            selectedMedication.EndDate = DateTime.Today;
            showStopDateWindow = true;
        }

        /// <summary>
        /// Keeps the stopped medication in the list with its end date and makes the form model a
        /// copy that starts one day later. Dose, frequency and end date are cleared for new values,
        /// and AddDays carries the date over month and year ends. Save adds the copy because
        /// isAdjustment is still true.
        /// </summary>
        private void CreateAdjustment()
        {
            oldMedication = selectedMedication;
            selectedMedication = new Medication(oldMedication)
            {
                StartDate = oldMedication.EndDate.Value.AddDays(1),
                Dose = null,
                Frequency = null,
                EndDate = null,
            };
            showStopDateWindow = false;
        }

        /// <summary>
        /// Fills the shared pharmacy combo with the current default before showing the window.
        /// </summary>
        private void SetDefaults()
        {
            selectedPharmacyId = medicationList.DefaultPharmacyInfo?.Id ?? medicationList.DefaultPharmacy;
            showDefaultsWindow = true;
        }

        /// <summary>
        /// Undoes AdjustMedication. Adjust is only offered when EndDate is empty, so setting it
        /// back to null restores the earlier state.
        /// </summary>
        private void CloseStopDateWindow()
        {
            isAdjustment = false;
            selectedMedication.EndDate = null;
            showStopDateWindow = false;
        }

        /// <summary>
        /// Clears the shared combo value and saves the list, so a default chosen in the window is
        /// stored. The put runs even when nothing changed.
        /// </summary>
        private async void CloseDefaultsWindow()
        {
            selectedPharmacyId = null;
            showDefaultsWindow = false;
            _ = await ApiService.PutAsync(medicationList);
        }

        private async Task SaveMedicationList()
        {
            // The flag is set before the awaited put, so a click during the save finds it true and
            // does nothing. It is cleared at the end in every case, including failed validation.
            if (!saveInProgress)
            {
                saveInProgress = true;
                if (Validate())
                {
                    // Existing rows are already in the list and were edited in place. Only new and
                    // adjusted medications need adding before the put.
                    if (addingNewMedication || isAdjustment)
                    {
                        medicationList.Medications.Add(selectedMedication);
                    }
                    _ = await ApiService.PutAsync(medicationList);
                    await CloseWindow();
                }
            }
            saveInProgress = false;
        }

        private bool Validate()
        {
            // Checks the names that the combo OnChange handlers stored, not the combo values, and
            // flags each missing one for red styling. Annotation validation runs only when both
            // names are present, because && stops at the first false; it needs medicationForm,
            // which is captured while the edit window is rendered.
            missingPharmacy = selectedMedication.Pharmacy.IsNullOrEmpty();
            missingPrescriber = selectedMedication.Prescriber.IsNullOrEmpty();
            return !missingPharmacy && !missingPrescriber && medicationForm.EditContext.Validate();
        }

        private async Task LoadPharmacies()
        {
            // Requests the pharmacies through the medications action, typed as
            // MedicationPharmacyModel items, for both pharmacy combo boxes.
            this.pharmacies = await ApiService.GetListAsync<Pharmacy, MedicationPharmacyModel>(action: "medications");
        }

        private async Task LoadPrescribers()
        {
            // Requests the prescribers the same way, as MedicationPrescriberModel items for the
            // prescriber combo box.
            this.prescribers = await ApiService.GetListAsync<Prescriber, MedicationPrescriberModel>(action: "medications");
        }

        /// <summary>
        /// Turns the combo value into what the medication stores. A matching Id copies that
        /// record's name and details; any other value is taken as typed text and kept as the name
        /// with no linked record.
        /// </summary>
        private void SelectPharmacy(object value)
        {
            var pharmacy = pharmacies.FirstOrDefault(p => p.Id == selectedPharmacyId);
            if (pharmacy != null)
            {
                selectedMedication.Pharmacy = pharmacy.Name;
                selectedMedication.PharmacyInfo = pharmacy;
            }
            else
            {
                selectedMedication.Pharmacy = selectedPharmacyId;
                selectedMedication.PharmacyInfo = null;
            }
        }

        /// <summary>
        /// Uses the same matching as SelectPharmacy but writes the list's default pharmacy, which
        /// SelectNewMedication copies into new medications.
        /// </summary>
        private void SelectDefaultPharmacy(object value)
        {
            var pharmacy = pharmacies.FirstOrDefault(p => p.Id == selectedPharmacyId);
            if (pharmacy != null)
            {
                medicationList.DefaultPharmacy = pharmacy.Name;
                medicationList.DefaultPharmacyInfo = pharmacy;
            }
            else
            {
                medicationList.DefaultPharmacy = selectedPharmacyId;
                medicationList.DefaultPharmacyInfo = null;
            }
        }

        /// <summary>
        /// Uses the same matching as SelectPharmacy for the prescriber. Typed text that matches no
        /// Id becomes the prescriber name, with PrescriberInfo cleared.
        /// </summary>
        private void SelectPrescriber(object value)
        {
            var prescriber = prescribers.FirstOrDefault(p => p.Id == selectedPrescriberId);
            if (prescriber != null)
            {
                selectedMedication.Prescriber = prescriber.Name;
                selectedMedication.PrescriberInfo = prescriber;
            }
            else
            {
                selectedMedication.Prescriber = selectedPrescriberId;
                selectedMedication.PrescriberInfo = null;
            }
        }

        /// <summary>
        /// Strikes through only past end dates. A medication ending today is neither struck through
        /// nor hidden by Medications, while one that ended yesterday is struck through and, outside
        /// the historical view, filtered out.
        /// </summary>
        private void OverrideCellRender(GridCellRenderEventArgs args)
        {
            var medication = (Medication)args.Item;
            if (medication.EndDate.HasValue && medication.EndDate < DateTime.Today)
            {
                args.Class = "line-through";
            }
        }
    }
}
