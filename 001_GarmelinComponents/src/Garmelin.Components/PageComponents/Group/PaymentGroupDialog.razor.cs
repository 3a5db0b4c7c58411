/*
 * A Blazor component, built by hand in BuildRenderTree, that shows an enrollment's current payment
 * group as a clickable link and opens a modal Telerik window for managing that enrollment's dated
 * payment group assignments. Opening the dialog loads Enrollment.AssignedPaymentGroups into an
 * EffectiveDateCollection, and the grid displays that collection. Adding or deleting a row writes
 * a new ObservableCollection back to Enrollment.AssignedPaymentGroups. Grid edits instead copy
 * values onto the matching item already held in the collection. Validation messages from adding
 * and updating appear in an Alert and hide the Save action, while Save and Close reset the dialog
 * and raise ChangeConfirmed or ChangeCanceled to the parent.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public class PaymentGroupDialog : ComponentBase
{
    #region Properties

    /// <summary>
    /// Draft row for the add form; while it is non-null the dropdown, date picker and Add/X buttons
    /// render. SelectNewAssignedPaymentGroup sets it, and cancel, a successful add, Close and Save
    /// set it back to null.
    /// </summary>
    private AssignedPaymentGroup newAssignedPaymentGroup = null;
    /// <summary>
    /// Messages shown by the Alert at the top of the window; any entry hides the Save action. Add
    /// and update clear it before validating, and Close, Save and cancel clear it too.
    /// </summary>
    private List<string> validationMessages = new List<string>();

    [Parameter]
    public Enrollment Enrollment { get; set; }
    [Parameter]
    public EventCallback<Enrollment> EnrollmentChanged { get; set; }
    [Parameter]
    public EventCallback OnEnrollmentSavedCallback { get; set; }
    [Parameter]
    public EventCallback ChangeCanceled { get; set; }
    [Parameter]
    public EventCallback ChangeConfirmed { get; set; }

    [Inject]
    private IApiService ApiService { get; set; }
    [Inject]
    private IStateService StateService { get; set; }
    /// <summary>
    /// Working copy the grid binds to, rebuilt on every OpenDialog; it stays null until the dialog
    /// is first opened with a non-null Enrollment.
    /// </summary>
    private EffectiveDateCollection<AssignedPaymentGroup> assignedPaymentGroups = null;
    /// <summary>
    /// Captured grid instance, used to read and reset the in-cell edit state in CloseEditorAndSave
    /// and UpdateHandler.
    /// </summary>
    private TelerikGrid<AssignedPaymentGroup> assignedPaymentGroupGrid;

    /// <summary>
    /// Payment group names for the enrollment's benefit plan, feeding both the add-form dropdown
    /// and the grid's name editor; it is null until a plan has been loaded.
    /// </summary>
    private List<string> paymentGroups = null;
    private bool Visible { get; set; }

    #endregion

    #region Layout

    /// <summary>
    /// Sequence numbers are fixed literals so the diffing algorithm can match frames between
    /// renders; each one must stay unique and constant within its builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "link");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
        // Enrollment is dereferenced here without a null check, so the parent must supply it
        // before the first render; a null CurrentPaymentGroup shows the prompt text instead.
        builder.AddContent(3, Enrollment.CurrentPaymentGroup ?? "Set Payment Group");
        builder.CloseElement();

        builder.OpenComponent<TelerikWindow>(5);
        builder.AddComponentParameter(6, "Width", "625px");
        builder.AddComponentParameter(7, "Centered", true);
        builder.AddComponentParameter(8, "Draggable", false);
        builder.AddComponentParameter(9, "Modal", true);
        builder.AddComponentParameter(10, "Visible", Visible);
        // Keeps the private Visible field in step when the window itself reports a visibility
        // change.
        builder.AddComponentParameter(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Visible = value));
        builder.AddAttribute(12, "WindowTitle", (RenderFragment)(title =>
        {
            title.AddMarkupContent(13, "Payment Group");
        }));
        builder.AddAttribute(14, "WindowActions", (RenderFragment)(actions =>
        {
            // Actions depend on permissions: Add shows the plus that opens a draft row, Edit shows
            // Save (hidden while validation messages exist), and Close is always offered.
            if (StateService.HasPermission(SecureArea.PaymentGroups, AccessLevel.Add))
            {
                actions.OpenComponent<WindowAction>(15);
                actions.AddComponentParameter(16, "Icon", SvgIcon.Plus);
                actions.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewAssignedPaymentGroup));
                actions.AddComponentParameter(18, "Title", "Add New");
                actions.CloseComponent();
            }
            if (StateService.HasPermission(SecureArea.PaymentGroups, AccessLevel.Edit))
            {
                actions.OpenComponent<WindowAction>(19);
                actions.AddComponentParameter(20, "Icon", SvgIcon.Save);
                actions.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                actions.AddComponentParameter(22, "Title", "Save");
                actions.AddComponentParameter(23, "Hidden", validationMessages.Count > 0);
                actions.CloseComponent();
            }
            actions.OpenComponent<WindowAction>(24);
            actions.AddComponentParameter(25, "Name", "Close");
            actions.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            actions.CloseComponent();
        }));
        builder.AddAttribute(27, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<Alert>(28);
            content.AddComponentParameter(29, "ValidationMessages", validationMessages);
            content.CloseComponent();

            // The draft row also requires Add permission. OpenDialog can create a draft for an
            // empty list whatever the permission, but without Add that draft never renders.
            if (newAssignedPaymentGroup != null && StateService.HasPermission(SecureArea.PaymentGroups, AccessLevel.Add))
            {
                content.OpenElement(30, "div");
                content.AddAttribute(31, "class", "new-item");

                content.OpenComponent<TelerikDropDownList<string, string>>(32);
                content.AddComponentParameter(33, "Class", "garmelin-dropdownlist");
                content.AddComponentParameter(34, "Data", paymentGroups);
                content.AddComponentParameter(35, "Width", "200px");
                content.AddComponentParameter(36, "Value", newAssignedPaymentGroup.PaymentGroupName);
                // The dropdown writes straight into the draft; nothing reaches the collection
                // until the Add button runs AddNewAssignedPaymentGroup.
                content.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => newAssignedPaymentGroup.PaymentGroupName = value));
                content.AddComponentParameter(38, "ValueExpression", (Expression<Func<string>>)(() => newAssignedPaymentGroup.PaymentGroupName));
                content.CloseComponent();

                content.OpenComponent<TelerikDatePicker<DateTime>>(40);
                content.AddComponentParameter(41, "Class", "garmelin-datepicker");
                content.AddComponentParameter(42, "Format", "MM/dd/yyyy");
                content.AddComponentParameter(43, "Value", newAssignedPaymentGroup.EffectiveDate);
                content.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => newAssignedPaymentGroup.EffectiveDate = value));
                content.AddComponentParameter(45, "ValueExpression", (Expression<Func<DateTime>>)(() => newAssignedPaymentGroup.EffectiveDate));
                content.CloseComponent();

                content.OpenComponent<TelerikButton>(47);
                content.AddComponentParameter(48, "Class", "float-end");
                content.AddComponentParameter(49, "Icon", SvgIcon.X);
                content.AddComponentParameter(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelNewAssignedPaymentGroup));
                content.CloseComponent();

                content.OpenComponent<TelerikButton>(52);
                content.AddComponentParameter(53, "Class", "float-end");
                content.AddComponentParameter(54, "Icon", SvgIcon.Plus);
                content.AddComponentParameter(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewAssignedPaymentGroup));
                content.AddAttribute(56, "ChildContent", (RenderFragment)(button => button.AddContent(57, "Add")));
                content.CloseComponent();

                content.CloseElement();
            }

            // Grouping by EffectiveDateStatus and a descending EffectiveDate sort come from
            // OnGridStateInitHandler. Column sorting is switched off, so that initial order is the
            // one shown, and in-cell editing routes commits to OnUpdate.
            content.OpenComponent<TelerikGrid<AssignedPaymentGroup>>(58);
            content.AddComponentParameter(59, "Size", ThemeConstants.Grid.Size.Small);
            content.AddComponentParameter(60, "Data", assignedPaymentGroups);
            content.AddComponentParameter(61, "Groupable", true);
            content.AddComponentParameter(62, "Class", "no-scroll no-headers-grid");
            content.AddComponentParameter(63, "EditMode", GridEditMode.Incell);
            content.AddComponentParameter(64, "Sortable", false);
            content.AddComponentParameter(65, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<AssignedPaymentGroup>>(this, args => OnGridStateInitHandler(args)));
            content.AddComponentParameter(66, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
            content.AddComponentParameter(67, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateHandler));
            content.AddAttribute(68, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(69);
                columns.AddComponentParameter(70, "Field", "EffectiveDateStatus");
                // Hidden column that exists only as the grouping key; its group header prints the
                // raw group value.
                columns.AddComponentParameter(71, "Visible", (bool?)false);
                columns.AddAttribute(72, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => header =>
                {
                    header.AddContent(73, context.Value);
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(75);
                columns.AddComponentParameter(76, "Field", "PaymentGroupName");
                columns.AddComponentParameter(77, "Title", "PaymentGroup");
                // Name editor: leaving the dropdown runs CloseEditorAndSave, which copies the name
                // onto the original item and ends the edit without passing through UpdateHandler's
                // checks.
                columns.AddAttribute(78, "EditorTemplate", (RenderFragment<object>)(context => editor =>
                {
                    var selectedPaymentGroup = (AssignedPaymentGroup)context;
                    editor.OpenComponent<TelerikDropDownList<string, string>>(79);
                    editor.AddComponentParameter(80, "Class", "garmelin-dropdownlist");
                    editor.AddComponentParameter(81, "Data", paymentGroups);
                    editor.AddComponentParameter(82, "Width", "200px");
                    editor.AddComponentParameter(83, "OnBlur", EventCallback.Factory.Create(this, CloseEditorAndSave));
                    editor.AddComponentParameter(84, "Value", selectedPaymentGroup.PaymentGroupName);
                    editor.AddComponentParameter(85, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedPaymentGroup.PaymentGroupName = value));
                    editor.AddComponentParameter(86, "ValueExpression", (Expression<Func<string>>)(() => selectedPaymentGroup.PaymentGroupName));
                    editor.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(88);
                columns.AddComponentParameter(89, "Field", "EffectiveDate");
                columns.AddComponentParameter(90, "Title", "Effective");
                columns.AddComponentParameter(91, "Width", "140px");
                columns.AddComponentParameter(92, "DisplayFormat", "{0:MM/dd/yyyy}");
                // The date editor has no blur handler, so a date change is committed through the
                // grid's update and handled by UpdateHandler.
                columns.AddAttribute(93, "EditorTemplate", (RenderFragment<object>)(context => editor =>
                {
                    var selectedPaymentGroup = (AssignedPaymentGroup)context;
                    editor.OpenComponent<TelerikDatePicker<DateTime>>(94);
                    editor.AddComponentParameter(95, "Class", "garmelin-datepicker");
                    editor.AddComponentParameter(96, "Value", selectedPaymentGroup.EffectiveDate);
                    editor.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => selectedPaymentGroup.EffectiveDate = value));
                    editor.AddComponentParameter(98, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedPaymentGroup.EffectiveDate));
                    editor.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridCommandColumn>(100);
                columns.AddComponentParameter(101, "Width", "60px");
                columns.AddAttribute(102, "ChildContent", (RenderFragment<object>)(context => commands =>
                {
                    // A delete button is rendered per row only with Delete permission; clicking it
                    // raises OnDelete, which reaches DeleteHandler.
                    if (StateService.HasPermission(SecureArea.PaymentGroups, AccessLevel.Delete))
                    {
                        commands.OpenComponent<GridCommandButton>(103);
                        commands.AddComponentParameter(104, "Command", "Delete");
                        commands.AddComponentParameter(105, "Icon", SvgIcon.Trash);
                        commands.CloseComponent();
                    }
                }));
                columns.CloseComponent();
            }));
            // Stores the grid instance on each render so the edit-state handlers can call GetState
            // and SetStateAsync.
            content.AddComponentReferenceCapture(106, grid => assignedPaymentGroupGrid = (TelerikGrid<AssignedPaymentGroup>)grid);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    #endregion

    #region Open and Save and Cancel

    /// <summary>
    /// Rebuilds the working collection from the enrollment each time, so the grid always starts
    /// from Enrollment.AssignedPaymentGroups. An empty or null list immediately starts a draft so
    /// the add form is ready.
    /// </summary>
    private void OpenDialog()
    {
        if (Enrollment != null)
        {
            assignedPaymentGroups = new EffectiveDateCollection<AssignedPaymentGroup>(Enrollment.AssignedPaymentGroups ?? new System.Collections.ObjectModel.ObservableCollection<AssignedPaymentGroup>());
            if (assignedPaymentGroups.Count == 0)
            {
                SelectNewAssignedPaymentGroup();
            }

            // Finds the plan by Id in the settings list and takes its payment group names for the
            // dropdowns.
            if (Enrollment.BenefitPlan is not null)
            {
                var bp = StateService.Settings.BenefitPlanList.Find(p => p.Id == Enrollment.BenefitPlan?.Id);
                paymentGroups = bp.PaymentGroups.Select(pg => pg.Name).ToList();
            }
        }
        // Runs even when Enrollment is null, in which case the window opens with whatever
        // collection and names were set earlier.
        Visible = true;
    }

    /// <summary>
    /// Discards the draft and messages and raises ChangeCanceled. Additions, deletions and grid
    /// edits already applied are not rolled back here.
    /// </summary>
    private async Task CloseDialog()
    {
        validationMessages.Clear();
        newAssignedPaymentGroup = null;
        Visible = false;
        await ChangeCanceled.InvokeAsync();
    }

    /// <summary>
    /// Performs the same reset as CloseDialog but raises ChangeConfirmed; any persisting of
    /// Enrollment is left to the parent's handler.
    /// </summary>
    private async Task Save()
    {
        validationMessages.Clear();
        newAssignedPaymentGroup = null;
        Visible = false;
        await ChangeConfirmed.InvokeAsync();
    }

    #endregion

    #region Telerik Grid

    /// <summary>
    /// Supplies the grid's starting state: rows grouped by EffectiveDateStatus, newest effective
    /// date first within each group.
    /// </summary>
    private void OnGridStateInitHandler(GridStateEventArgs<AssignedPaymentGroup> args)
    {
        args.GridState = new GridState<AssignedPaymentGroup>
        {
            GroupDescriptors = new List<Telerik.DataSource.GroupDescriptor> {
                new Telerik.DataSource.GroupDescriptor{ Member="EffectiveDateStatus", MemberType=typeof(string)},
            },
            SortDescriptors = new List<Telerik.DataSource.SortDescriptor> {
                new Telerik.DataSource.SortDescriptor{ Member="EffectiveDate", SortDirection = Telerik.DataSource.ListSortDirection.Descending},
            },
        };
    }

    /// <summary>
    /// A new draft starts on today's date, passed through the Unspecified extension; the name
    /// starts empty until chosen.
    /// </summary>
    private void SelectNewAssignedPaymentGroup()
    {
        newAssignedPaymentGroup = new()
        {
            EffectiveDate = DateTime.Today.Unspecified()
        };
    }

    private void CancelNewAssignedPaymentGroup()
    {
        validationMessages.Clear();
        newAssignedPaymentGroup = null;
    }

    /// <summary>
    /// An empty name returns silently, leaving earlier messages and the draft untouched. The
    /// duplicate check compares only the calendar day against Enrollment.AssignedPaymentGroups, so
    /// an existing entry on the same day, at any time, blocks the add.
    /// </summary>
    private void AddNewAssignedPaymentGroup()
    {
        if (string.IsNullOrEmpty(newAssignedPaymentGroup.PaymentGroupName))
        {
            return;
        }
        validationMessages.Clear();

        if (Enrollment.AssignedPaymentGroups?.Any(g => g.EffectiveDate.Date == newAssignedPaymentGroup.EffectiveDate.Date) ?? false)
        {
            // On a duplicate the message is shown and the draft stays open, so the user can change
            // the date and try again.
            validationMessages.Add($"There is already a Payment Group assignment with a date of { newAssignedPaymentGroup.EffectiveDate.Date.ToShortDateString()}.");
            return;
        }

        // After adding to the working collection, the enrollment's list is replaced by a new
        // ObservableCollection built from its Items. This publishes the change to Enrollment
        // before Save is pressed.
        assignedPaymentGroups.Add(newAssignedPaymentGroup);
        Enrollment.AssignedPaymentGroups = new System.Collections.ObjectModel.ObservableCollection<AssignedPaymentGroup>(assignedPaymentGroups?.Items);

        newAssignedPaymentGroup = null;
    }

    /// <summary>
    /// Removes the clicked row from the working collection and republishes the enrollment's list
    /// the same way as an add; there is no confirmation or validation step.
    /// </summary>
    private void DeleteHandler(GridCommandEventArgs args)
    {
        assignedPaymentGroups.Remove((AssignedPaymentGroup)args.Item);
        Enrollment.AssignedPaymentGroups = new System.Collections.ObjectModel.ObservableCollection<AssignedPaymentGroup>(assignedPaymentGroups?.Items);
    }

    /// <summary>
    /// The grid's EditItem is its edited copy and OriginalEditItem is the row being edited. The
    /// original is found by reference, given the new name, and then both are cleared and pushed
    /// back with SetStateAsync to leave in-cell edit mode.
    /// </summary>
    private async Task CloseEditorAndSave()
    {
        var state = assignedPaymentGroupGrid?.GetState();
        if (state.EditItem != null)
        {
            assignedPaymentGroups.FirstOrDefault(s => s == state.OriginalEditItem).PaymentGroupName = state.EditItem.PaymentGroupName;
            state.EditItem = null;
            state.OriginalEditItem = null;
            await assignedPaymentGroupGrid.SetStateAsync(state);
        }
    }

    /// <summary>
    /// Receives the grid's edited copy on commit. It requires a name, then rejects a date that
    /// falls on the same day as another assignment, ignoring the row being edited by reference so
    /// an unchanged date does not conflict with itself.
    /// </summary>
    private void UpdateHandler(GridCommandEventArgs args)
    {
        var assignedPaymentGroup = (AssignedPaymentGroup)args.Item;
        var state = assignedPaymentGroupGrid?.GetState();

        validationMessages.Clear();
        if (string.IsNullOrEmpty(assignedPaymentGroup.PaymentGroupName))
        {
            validationMessages.Add("Must select a Payment Group.");
            return;
        }

        if (Enrollment.AssignedPaymentGroups.Any(g => g.EffectiveDate.Date == assignedPaymentGroup.EffectiveDate.Date && g != state.OriginalEditItem))
        {
            validationMessages.Add($"There is already a Payment Group assignment with a date of { assignedPaymentGroup.EffectiveDate.Date.ToShortDateString()}.");
            return;
        }

        // Only the effective date is copied onto the original row here; name changes are copied by
        // CloseEditorAndSave when the dropdown loses focus.
        if (state.EditItem != null)
        {
            assignedPaymentGroups.FirstOrDefault(s => s == state.OriginalEditItem).EffectiveDate = assignedPaymentGroup.EffectiveDate;
        }
    }

    #endregion
}
