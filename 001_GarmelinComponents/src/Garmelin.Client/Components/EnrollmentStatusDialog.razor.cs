/*
 * Shows an enrollment's current status as a clickable link that opens a modal window for viewing
 * and editing the enrollment's dated status history. The render tree is built by hand, with
 * BuildRenderTree delegating to helper methods for the window actions, the window content and the
 * grid columns. Opening the dialog copies Enrollment.StatusList into enrollmentStatuses and loads
 * the status choices for the enrollment's benefit plan. Adding, deleting and in-cell edits go
 * through ValidateForDuplicateDates first. Add and delete then rebuild Enrollment.StatusList from
 * enrollmentStatuses. Save and Close only hide the window and raise ChangeConfirmed or
 * ChangeCanceled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Garmelin.Models;
using Garmelin.Common.Extensions;
using Garmelin.Services;
using Microsoft.AspNetCore.Components.Routing;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using Garmelin.Common;

namespace Garmelin.Components;

public class EnrollmentStatusDialog : ComponentBase
{
    [Inject] private IStateService StateService { get; set; }

    [Parameter]
    public Enrollment Enrollment { get; set; }

    [Parameter] public EventCallback<Enrollment> EnrollmentChanged { get; set; }
    [Parameter] public EventCallback ChangeCanceled { get; set; }
    [Parameter] public EventCallback ChangeConfirmed { get; set; }

    private bool Visible { get; set; }
    /// <summary>
    /// Passed to the Alert at the top of the window content; most actions clear it first, and
    /// validation failures append to it.
    /// </summary>
    private List<string> validationMessages = new List<string>();
    /// <summary>
    /// While non-null, the window content renders the "new-item" row of dropdown, date picker,
    /// cancel and Add button; setting it back to null hides that row.
    /// </summary>
    private EnrollmentStatus newEnrollmentStatus;
    private EffectiveDateCollection<EnrollmentStatus> enrollmentStatuses;
    /// <summary>
    /// Captured by reference when the grid renders, so it stays null until the window content has
    /// been built once; CloseEditorAndSave and UpdateHandler read and write in-cell edit state
    /// through it.
    /// </summary>
    private TelerikGrid<EnrollmentStatus> enrollmentStatusGrid;
    /// <summary>
    /// Comes from the benefit plan in StateService settings whose Id matches the enrollment's plan,
    /// and is null when no plan matches.
    /// </summary>
    private List<EnrollmentStatusChoice> enrollmentStatusChoices;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Blazor diffs the tree by these sequence numbers, so each call site keeps a fixed number,
        // and new calls need numbers not already used in this component.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenStatusDialog));
        builder.AddAttribute(2, "class", "link");
        // The status text turns red only for "Closed", and "None" is shown when there is no
        // current status; the date in parentheses is blank when GetCurrent returns null.
        builder.AddAttribute(3, "style", Enrollment.CurrentStatus == "Closed" ? "color: red;" : "");
        builder.AddContent(4, Enrollment.CurrentStatus ?? "None");
        builder.AddMarkupContent(5, "\n    (");
        builder.AddContent(6, Enrollment.StatusList.GetCurrent()?.EffectiveDate.ToShortDateString());
        builder.AddMarkupContent(7, ")\n");
        builder.CloseElement();

        builder.OpenComponent<TelerikWindow>(9);
        builder.AddAttribute(10, "Width", "625px");
        builder.AddAttribute(11, "Centered", true);
        // Visible is two-way bound through VisibleChanged, so closing the window from its own
        // chrome also sets the Visible property to false.
        builder.AddAttribute(12, "Visible", Visible);
        builder.AddAttribute(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, ChangeVisibility));
        builder.AddAttribute(14, "Draggable", false);
        builder.AddAttribute(15, "Modal", true);
        builder.AddAttribute(16, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(17, "Enrollment Status")));
        builder.AddAttribute(18, "WindowActions", (RenderFragment)BuildWindowActions);
        builder.AddAttribute(42, "WindowContent", (RenderFragment)BuildWindowContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Each of the three actions is wrapped in Secure for the Enrollment area, with a different
    /// access level: Add for the plus icon, Edit for save and View for close.
    /// </summary>
    private void BuildWindowActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Secure>(19);
        builder.AddAttribute(20, "Area", SecureArea.Enrollment);
        builder.AddAttribute(21, "Access", AccessLevel.Add);
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<WindowAction>(23);
            content.AddAttribute(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewEnrollmentStatus));
            content.AddAttribute(25, "Icon", (object)SvgIcon.Plus);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Secure>(27);
        builder.AddAttribute(28, "Area", SecureArea.Enrollment);
        builder.AddAttribute(29, "Access", AccessLevel.Edit);
        builder.AddAttribute(30, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<WindowAction>(31);
            content.AddAttribute(32, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveEnrollmentStatuses));
            content.AddAttribute(33, "Icon", (object)SvgIcon.Save);
            content.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<Secure>(35);
        builder.AddAttribute(36, "Area", SecureArea.Enrollment);
        builder.AddAttribute(37, "Access", AccessLevel.View);
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<WindowAction>(39);
            content.AddAttribute(40, "Name", "Close");
            content.AddAttribute(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildWindowContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Alert>(43);
        builder.AddAttribute(44, "ValidationMessages", validationMessages);
        builder.CloseComponent();

        // The row for a new status exists only between CreateNewEnrollmentStatus or
        // OpenStatusDialog setting newEnrollmentStatus and Add or cancel clearing it.
        if (newEnrollmentStatus != null)
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "new-item");

            builder.OpenComponent<TelerikDropDownList<EnrollmentStatusChoice, string>>(47);
            builder.AddAttribute(48, "Class", "garmelin-dropdownlist");
            builder.AddAttribute(49, "Data", enrollmentStatusChoices);
            builder.AddAttribute(50, "TextField", "Name");
            builder.AddAttribute(51, "ValueField", "Name");
            builder.AddAttribute(52, "Width", "300px");
            builder.AddAttribute(53, "Value", newEnrollmentStatus.Name);
            builder.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<string>(this, value => newEnrollmentStatus.Name = value));
            builder.AddAttribute(55, "ValueExpression", (Expression<Func<string>>)(() => newEnrollmentStatus.Name));
            builder.CloseComponent();

            builder.OpenComponent<TelerikDatePicker<DateTime>>(57);
            builder.AddAttribute(58, "Class", "garmelin-datepicker");
            builder.AddAttribute(59, "Value", newEnrollmentStatus.EffectiveDate);
            builder.AddAttribute(60, "Format", "MM/dd/yyyy");
            builder.AddAttribute(61, "Max", DateTime.Today.AddDays(30));
            // Unlike the grid's date editor, this picker goes through SetToFirstOfMonth, so a PACE
            // "Active" date is snapped to the first of the month.
            builder.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, inputDate => SetToFirstOfMonth(inputDate, newEnrollmentStatus)));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(64);
            builder.AddAttribute(65, "Class", "float-end");
            builder.AddAttribute(66, "Icon", (object)SvgIcon.X);
            builder.AddAttribute(67, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelCreateNewEnrollmentStatus));
            builder.CloseComponent();

            builder.OpenComponent<MButton>(69);
            builder.AddAttribute(70, "Area", (SecureArea?)SecureArea.Enrollment);
            builder.AddAttribute(71, "Access", (AccessLevel?)AccessLevel.Add);
            builder.AddAttribute(72, "Class", "float-end");
            builder.AddAttribute(73, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewEnrollmentStatus));
            builder.AddAttribute(74, "ChildContent", (RenderFragment)(content => content.AddContent(75, "Add")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // In-cell edits raise OnUpdate for dates and, through the name dropdown's OnBlur,
        // CloseEditorAndSave for names; rows are grouped and sorted by OnGridStateInitHandler.
        builder.OpenComponent<TelerikGrid<EnrollmentStatus>>(76);
        builder.AddAttribute(77, "Size", "ThemeConstants.Grid.Size.Small");
        builder.AddAttribute(78, "Data", enrollmentStatuses);
        builder.AddAttribute(79, "Groupable", true);
        builder.AddAttribute(80, "Class", "no-scroll no-headers-grid");
        builder.AddAttribute(81, "EditMode", GridEditMode.Incell);
        builder.AddAttribute(82, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateHandler));
        builder.AddAttribute(83, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
        builder.AddAttribute(84, "Pageable", false);
        builder.AddAttribute(85, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<EnrollmentStatus>>(this, OnGridStateInitHandler));
        builder.AddAttribute(86, "GridColumns", (RenderFragment)BuildGridColumns);
        builder.AddComponentReferenceCapture(131, grid => enrollmentStatusGrid = (TelerikGrid<EnrollmentStatus>)grid);
        builder.CloseComponent();
    }

    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        // A hidden column that exists only so grouping by EffectiveDateStatus has a header
        // template, which prints the raw group value.
        builder.OpenComponent<GridColumn>(87);
        builder.AddAttribute(88, "Field", "EffectiveDateStatus");
        builder.AddAttribute(89, "Visible", (bool?)false);
        builder.AddAttribute(90, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => header =>
        {
            header.AddContent(91, context.Value);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(93);
        builder.AddAttribute(94, "Field", "Name");
        builder.AddAttribute(95, "Title", "Status");
        builder.AddAttribute(96, "EditorTemplate", (RenderFragment<object>)(context => editor =>
        {
            var selectedStatus = (EnrollmentStatus)context;

            editor.OpenComponent<TelerikDropDownList<EnrollmentStatusChoice, string>>(97);
            editor.AddAttribute(98, "Class", "garmelin-dropdownlist");
            editor.AddAttribute(99, "Data", enrollmentStatusChoices);
            editor.AddAttribute(100, "TextField", "Name");
            editor.AddAttribute(101, "ValueField", "Name");
            editor.AddAttribute(102, "Width", "200px");
            // Leaving the dropdown commits the name change at once through CloseEditorAndSave
            // instead of waiting for the grid's update event.
            editor.AddAttribute(103, "OnBlur", EventCallback.Factory.Create(this, CloseEditorAndSave));
            editor.AddAttribute(104, "Value", selectedStatus.Name);
            editor.AddAttribute(105, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedStatus.Name = value));
            editor.AddAttribute(106, "ValueExpression", (Expression<Func<string>>)(() => selectedStatus.Name));
            editor.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(108);
        builder.AddAttribute(109, "Field", "EffectiveDate");
        builder.AddAttribute(110, "Title", "Effective");
        builder.AddAttribute(111, "Width", "160px");
        builder.AddAttribute(112, "DisplayFormat", "{0:MM/dd/yyyy}");
        builder.AddAttribute(113, "EditorTemplate", (RenderFragment<object>)(context => editor =>
        {
            var selectedStatus = (EnrollmentStatus)context;

            editor.OpenComponent<TelerikDatePicker<DateTime>>(114);
            editor.AddAttribute(115, "Class", "garmelin-datepicker");
            editor.AddAttribute(116, "Max", DateTime.Today.AddDays(30));
            editor.AddAttribute(117, "Value", selectedStatus.EffectiveDate);
            // The date is written straight onto the edited item without the first-of-month
            // snapping; UpdateHandler then validates it and copies it to the original.
            editor.AddAttribute(118, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => selectedStatus.EffectiveDate = value));
            editor.AddAttribute(119, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedStatus.EffectiveDate));
            editor.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridCommandColumn>(121);
        builder.AddAttribute(122, "Width", "60px");
        builder.AddAttribute(123, "ChildContent", (RenderFragment<object>)(context => commands =>
        {
            commands.OpenComponent<Secure>(124);
            commands.AddAttribute(125, "Area", SecureArea.Enrollment);
            commands.AddAttribute(126, "Access", AccessLevel.Edit);
            commands.AddAttribute(127, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<GridCommandButton>(128);
                content.AddAttribute(129, "Command", "Delete");
                content.AddAttribute(130, "Icon", (object)SvgIcon.Trash);
                content.CloseComponent();
            }));
            commands.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// For a PACE plan and an "Active" status, any picked day becomes the 1st of the same month and
    /// year, so the 17th becomes the 1st. For any other plan or name, the picked date is stored
    /// unchanged.
    /// </summary>
    private void SetToFirstOfMonth(DateTime inputDate, EnrollmentStatus data)
    {
        if (Enrollment.BenefitPlan.Name == "PACE" && data.Name == "Active")
        {
            inputDate = new DateTime(inputDate.Year, inputDate.Month, 1);
        }

        data.EffectiveDate = inputDate;
    }


    protected override void OnParametersSet()
    {

    }

    private void OpenStatusDialog()
    {
        
        if (Enrollment != null)
        {
            
            // The plan is looked up in settings by Id because the choices list is read from the
            // settings copy, not from Enrollment.BenefitPlan.
            var benefitPlan = StateService.Settings.BenefitPlanList.FirstOrDefault(bp => bp.Id == Enrollment.BenefitPlan.Id);
            
            enrollmentStatuses = new EffectiveDateCollection<EnrollmentStatus>(Enrollment.StatusList);
            enrollmentStatusChoices = benefitPlan?.EnrollmentStatusChoices;

            // An enrollment with no statuses opens with an "Active" row already prepared, so the
            // user can add the first status directly.
            if (enrollmentStatuses.Count == 0)
            {
                newEnrollmentStatus = new() { Name = "Active" };
                // Name must be set before this call, because GetDefaultEffectiveDate reads
                // newEnrollmentStatus.Name.
                newEnrollmentStatus.EffectiveDate = GetDefaultEffectiveDate();
            }

            Visible = true;
        }
    }

    /// <summary>
    /// Requires newEnrollmentStatus to be non-null with its Name set. PACE with "Active" gives the
    /// first of the current month; every other case gives today passed through Unspecified.
    /// </summary>
    private DateTime GetDefaultEffectiveDate()
    {
        if (Enrollment.BenefitPlan.Name == "PACE" && newEnrollmentStatus.Name == "Active")
        {
            return new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
        }
        else
        {
            return DateTime.Today.Unspecified();
        }
    }

    /// <summary>
    /// Add and delete have already rebuilt Enrollment.StatusList, so saving only clears messages,
    /// hides the window and raises ChangeConfirmed for the parent.
    /// </summary>
    private async Task SaveEnrollmentStatuses()
    {
        validationMessages.Clear();

        await ChangeVisibility(false);

        await ChangeConfirmed.InvokeAsync();
    }

    private async Task ChangeVisibility(bool visible)
    {
        Visible = visible;
    }

    /// <summary>
    /// Changes that add or delete have already written to Enrollment.StatusList are not undone
    /// here; the pending new row is dropped and the parent is told through ChangeCanceled.
    /// </summary>
    private async Task CloseDialog()
    {
        validationMessages.Clear();

        await ChangeVisibility(false);
         
        newEnrollmentStatus = null;
        
        await ChangeCanceled.InvokeAsync();
    }

    /// <summary>
    /// Groups rows by EffectiveDateStatus and sorts each group by ascending EffectiveDate when the
    /// grid first builds its state.
    /// </summary>
    private void OnGridStateInitHandler(GridStateEventArgs<EnrollmentStatus> args)
    {
        args.GridState = new()
        {
            GroupDescriptors = new List<Telerik.DataSource.GroupDescriptor>
            {
                new()
                {
                    Member = nameof(EnrollmentStatus.EffectiveDateStatus),
                    MemberType = typeof(string)
                }
            },
            SortDescriptors = new List<Telerik.DataSource.SortDescriptor>
            {
                new Telerik.DataSource.SortDescriptor { Member = nameof(EnrollmentStatus.EffectiveDate), SortDirection = Telerik.DataSource.ListSortDirection.Ascending }
            }
        };
    }

    private void CreateNewEnrollmentStatus()
    {
        // The proposed name flips the current status: if the Current status is "Active", it
        // proposes "Closed"; if there is no Current status or it has any other name, it proposes
        // "Active".
        var activeStatus = enrollmentStatuses.FirstOrDefault(s => s.EffectiveDateStatus == EffectiveDateStatusType.Current);

        newEnrollmentStatus = new()
        {
            Name = activeStatus?.Name == "Active" ? "Closed" : "Active",
        };
        
        newEnrollmentStatus.EffectiveDate = GetDefaultEffectiveDate();
    }

    private void CancelCreateNewEnrollmentStatus()
    {
        validationMessages.Clear();
        newEnrollmentStatus = null;
    }

    /// <summary>
    /// A duplicate-date failure returns early and leaves the new row open, with the message shown.
    /// </summary>
    private void AddNewEnrollmentStatus()
    {
        validationMessages.Clear();

        if (!ValidateForDuplicateDates(newEnrollmentStatus))
        {
            return;
        }

        enrollmentStatuses.Add(newEnrollmentStatus);

        // StatusList is replaced with a fresh collection copied from enrollmentStatuses, so the
        // Enrollment object the parent holds reflects the addition.
        Enrollment.StatusList = new ObservableCollection<EnrollmentStatus>(enrollmentStatuses?.Items);
        
        newEnrollmentStatus = null;
    }

    /// <summary>
    /// Deletion runs no validation; it removes the row and rebuilds Enrollment.StatusList the same
    /// way AddNewEnrollmentStatus does.
    /// </summary>
    private void DeleteHandler(GridCommandEventArgs args)
    {
        var enrollmentStatus = (EnrollmentStatus)args.Item;

        enrollmentStatuses.Remove(enrollmentStatus);

        Enrollment.StatusList = new ObservableCollection<EnrollmentStatus>(enrollmentStatuses?.Items);
    }
    
    /// <summary>
    /// Applies only the Name of the item being edited in-cell to the original row, found by
    /// reference. It then clears the edit and original items and pushes the state back to end
    /// in-cell editing.
    /// </summary>
    private async Task CloseEditorAndSave()
    {
        var state = enrollmentStatusGrid?.GetState();

        if (state.EditItem != null)
        {
            var original = enrollmentStatuses.FirstOrDefault(s => s == state.OriginalEditItem);
            
            // The original item is excluded so an item is not compared against its own date; on
            // failure the editor stays open.
            if (!ValidateForDuplicateDates(state.EditItem, state.OriginalEditItem))
            {
                return;
            }
            
            original.Name = state.EditItem.Name;
    
            state.EditItem = null;
            state.OriginalEditItem = null;

            await enrollmentStatusGrid.SetStateAsync(state);
        }
    }

    /// <summary>
    /// Checks the candidate against Enrollment.StatusList by calendar date only, ignoring time,
    /// skipping originalEditItem when one is given. A failure adds a message and returns false.
    /// </summary>
    private bool ValidateForDuplicateDates(EnrollmentStatus enrollmentStatus, EnrollmentStatus originalEditItem = null)
    {
        // This looser rule applies when a care status exists that is an Enrollment record, an Add
        // change and closed as Duplicate.
        if (Enrollment.CareStatuses != null && Enrollment.CareStatuses.Where(c => c.RecordType == SubmissionRecordType.Enrollment)
                .Where(c => c.RecordChangeType == SubmissionRecordChangeType.Add).Any(c => c.CloseStatus == CloseStatus.Duplicate))
        {
            // The && terms bind before ||, so a same-date clash is ignored only when both the
            // existing and the candidate status are "Closed" or "Intake". An existing "Closed" and
            // a new "Intake" on one day pass; an existing "Active" and a new "Closed" on that day
            // fail.
            if (Enrollment.StatusList.WhereIf(originalEditItem != null, s => s != originalEditItem)
                .Where(s => s.Name != "Closed" && s.Name != "Intake" || enrollmentStatus.Name != "Closed" && enrollmentStatus.Name != "Intake")
                .Any(s => s.EffectiveDate.Date == enrollmentStatus.EffectiveDate.Date))
            {
                validationMessages.Add("There is already a status with a date of " + enrollmentStatus.EffectiveDate.Date.ToShortDateString());
                return false;
            }
        }
        else
        {
            // Without such a care status, any two statuses on the same calendar date are rejected,
            // whatever their names.
            if (Enrollment.StatusList.WhereIf(originalEditItem != null, s => s != originalEditItem)
                    .Any(s => s.EffectiveDate.Date == enrollmentStatus.EffectiveDate.Date))
            {
                validationMessages.Add("There is already a status with a date of " + enrollmentStatus.EffectiveDate.Date.ToShortDateString());
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Handles grid updates for the date column. It validates the edited copy while excluding the
    /// original item, then copies only EffectiveDate onto the original row, which is found by
    /// reference.
    /// </summary>
    private void UpdateHandler(GridCommandEventArgs args)
    {
        var newValue = (EnrollmentStatus)args.Item;

        var state = enrollmentStatusGrid?.GetState();

        validationMessages.Clear();

        if (!ValidateForDuplicateDates(newValue, state.OriginalEditItem))
        {
            return;
        }
        
        if (state.EditItem != null)
        {
            var original = enrollmentStatuses.FirstOrDefault(s => s == state.OriginalEditItem);

            original.EffectiveDate = newValue.EffectiveDate;
        }
    }
}
