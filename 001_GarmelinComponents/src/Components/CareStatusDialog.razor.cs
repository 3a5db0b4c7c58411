/*
 * Shows an enrollment's care status history as a clickable summary that opens a modal window,
 * where the statuses are listed in a grouped grid and one record at a time can be added, edited,
 * corrected or removed. Edits are applied directly to the objects in Enrollment.CareStatuses, and
 * the component raises ChangeConfirmed or ChangeCanceled so the parent can act on them. Picking a
 * row or pressing Add New sets selectedCareStatus, which swaps the grid for an edit form. OK runs
 * SaveSelectedCareStatus and X runs CancelSelectedCareStatus, and both clear the selection so the
 * grid comes back. Saving a new status ends the previous one of the same type, and an accepted
 * record that is ended or corrected is marked as a canceled Delete while a Saved Add copy takes
 * its place. Permissions read through StateService decide which actions, fields and modes appear,
 * and all markup is built by hand with RenderTreeBuilder.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Newtonsoft.Json;
using Garmelin.Models;
using static Garmelin.Models.Extensions;
using Garmelin.Services;
using Garmelin.Models.ViewModels;
using Garmelin.Common.Extensions;
using Telerik.DataSource;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using ThemeConstants = Telerik.Blazor.ThemeConstants;

namespace Garmelin.Components;
public class CareStatusDialog : MComponent
{
    /// <summary>
    /// Member whose name and external id make up the window title; when it is null the title shows
    /// no name.
    /// </summary>
    [Parameter] public Member? Member { get; set; }
    /// <summary>
    /// Enrollment whose CareStatuses list is shown and edited in place; most members dereference it
    /// with the null-forgiving operator, so it must be set before the component renders.
    /// </summary>
    [Parameter] public Enrollment? Enrollment { get; set; }
    /// <summary>
    /// Raised by CloseDialog after the window is hidden; changes already made to
    /// Enrollment.CareStatuses are not undone before it fires.
    /// </summary>
    [Parameter] public EventCallback ChangeCanceled { get; set; }
    /// <summary>
    /// Raised by SaveCareStatuses only when the last validation produced no messages.
    /// </summary>
    [Parameter] public EventCallback ChangeConfirmed { get; set; }

    [Inject] private ValidationService ValidationService { get; set; } = null!;
    [Inject] private IApiService ApiService { get; set; } = null!;

    /// <summary>
    /// Drives the TelerikWindow's Visible parameter; it is set by the open, close and save handlers
    /// and by the window's VisibleChanged callback.
    /// </summary>
    private bool Visible { get; set; } = false;
    /// <summary>
    /// Submission view models loaded for the record open in the form; they feed the submissions
    /// grid and are cleared whenever a record is opened or swapped for a correction clone.
    /// </summary>
    private ObservableCollection<SubmissionViewModel> selectedSubmissions = [];
    /// <summary>
    /// Record currently open in the edit form. While it is non-null the window shows the form in
    /// place of the grid and hides the Add New, Save and Cancel actions.
    /// </summary>
    private CareStatus? selectedCareStatus;
    /// <summary>
    /// Accepted record being corrected in admin mode while its clone sits in selectedCareStatus;
    /// saving marks it Delete and Canceled, and cancelling restores it from the snapshot.
    /// </summary>
    private CareStatus? originalCareStatus;
    /// <summary>
    /// JSON snapshot taken by SelectCareStatus before editing starts; the form binds straight to
    /// the live object, so this snapshot is the only way CancelSelectedCareStatus can roll the
    /// edits back.
    /// </summary>
    private string? uneditedCareStatus;
    /// <summary>
    /// Submission with the latest TransferDate among selectedSubmissions, or null when there are
    /// none.
    /// </summary>
    private SubmissionViewModel? currentSubmission;
    /// <summary>
    /// Messages from ValidationService for the whole status list; they are shown in the Alert above
    /// the grid, and while any remain SaveCareStatuses refuses to close the dialog.
    /// </summary>
    private List<string> validationMessages = [];

    /// <summary>
    /// Bound to the admin switch on the form; it turns an edit of an existing record into a
    /// correction, or a new record into one that does not end the previous status.
    /// </summary>
    private bool adminMode = false;
    /// <summary>
    /// Disables the date pickers and status dropdowns. Because &amp;&amp; binds tighter than ||, it
    /// is true when the area is read-only, or when an existing record is open without admin mode.
    /// For example, a new record is unlocked unless the area is read-only, and a clicked existing
    /// row stays locked until the admin switch is turned on.
    /// </summary>
    private bool Locked
    {
        get
        {
            return StateService.HasReadOnly(SecureArea.EnrollmentJoinDate) || !adminMode && !addingNewCareStatus;
        }
    }

    /// <summary>
    /// True from Add New until the form is saved or cancelled; it tells SaveSelectedCareStatus to
    /// append the record and to end the previous status.
    /// </summary>
    private bool addingNewCareStatus = false;

    /// <summary>
    /// Type choices for the form's Type dropdown. When adding, EnrollmentTracking is dropped if the
    /// list already has an Add record of that type, and Close is dropped the same way, so neither
    /// can be added twice. For users limited to care settings, only CareSetting is left.
    /// </summary>
    private List<EnumModel<CareStatusType>> AvailableStatusTypes
    {
        get
        {
            var result = Extensions.GetEnumModels<CareStatusType>(true).ToList();
            if (addingNewCareStatus)
            {
                if (Enrollment!.CareStatuses.Any(s => s.Type == CareStatusType.EnrollmentTracking && s.RecordChangeType == SubmissionRecordChangeType.Add))
                {
                    result.RemoveAll(t => t.ValueField == CareStatusType.EnrollmentTracking);
                }
                if (Enrollment!.CareStatuses.Any(s => s.Type == CareStatusType.Close && s.RecordChangeType == SubmissionRecordChangeType.Add))
                {
                    result.RemoveAll(t => t.ValueField == CareStatusType.Close);
                }
            }
            if (justNewCareSetting)
            {
                result.RemoveAll(t => t.ValueField != CareStatusType.CareSetting);
            }
            return result;
        }
    }

    /// <summary>
    /// Lower bound for the Effective Date picker. For a Close record it is the latest effective
    /// date among Add records of any other type, so a close cannot start before the newest status.
    /// For example, with Add records starting on the 5th and the 20th the minimum is the 20th. If
    /// there are no such records, DefaultIfEmpty yields DateTime.MinValue, which is also the bound
    /// used for every other type.
    /// </summary>
    private DateTime MinEffectiveDate
    {
        get
        {
            if (selectedCareStatus!.Type == CareStatusType.Close)
            {
                return Enrollment!.CareStatuses
                    .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add && s.Type != CareStatusType.Close)
                    .Select(s => s.EffectiveDate)
                    .DefaultIfEmpty()
                    .Max();
            }
            return DateTime.MinValue;
        }
    }

    /// <summary>
    /// Rows for the main grid: every Add record, plus any other record that is not Accepted. So an
    /// accepted Delete is hidden, while a Delete marked Canceled by this component stays visible
    /// and is struck through by OverrideCareStatusCellRender. Returns null when the list itself is
    /// null.
    /// </summary>
    private IEnumerable<CareStatus>? ViewableCareStatuses
    {
        get
        {
            var statuses = Enrollment!.CareStatuses;
            return statuses?.Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add || s.SubmissionStatus != SubmissionStatus.Accepted);
        }
    }

    private List<EnumModel<SubmissionStatus>> cimSubmissionStatuses = [
        new EnumModel<SubmissionStatus>(SubmissionStatus.Accepted),
        new EnumModel<SubmissionStatus>(SubmissionStatus.Error)
    ];

    /// <summary>
    /// Set once in OnInitialized; when true the Type dropdown offers CareSetting only.
    /// </summary>
    private bool justNewCareSetting = false;

    /// <summary>
    /// Restricts new records to care settings for users who can read the care setting area but not
    /// the join date area.
    /// </summary>
    protected override void OnInitialized()
    {
        if (!StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Read) &&
            StateService.HasPermission(SecureArea.EnrollmentCareSetting, AccessLevel.Read))
        {
            justNewCareSetting = true;
        }
        base.OnInitialized();
    }

    /// <summary>
    /// Replaces a null CareStatuses with an empty list before validating, so Validate, the grid and
    /// later Add calls always have a list. Validation runs on open so the Alert shows problems that
    /// are already in the data.
    /// </summary>
    private void OpenCareStatusDialog()
    {
        if (Enrollment!.CareStatuses == null)
        {
            Enrollment.CareStatuses = [];
        }
        validationMessages = ValidationService.Validate(Enrollment.CareStatuses);

        Visible = true;
    }
    /// <summary>
    /// Clears the selection and the adding flag so the next open starts on the grid, then notifies
    /// the parent.
    /// </summary>
    private async Task CloseDialog()
    {
        Visible = false;
        selectedCareStatus = null;
        addingNewCareStatus = false;
        await ChangeCanceled.InvokeAsync();
    }
    /// <summary>
    /// Returns without closing while validation messages remain, so the user stays in the dialog to
    /// fix them.
    /// </summary>
    private async Task SaveCareStatuses()
    {
        if (validationMessages.Count > 0) 
        {
            return;
        }
        Visible = false;
        await ChangeConfirmed.InvokeAsync();
    }

    /// <summary>
    /// Starts a new record dated today (passed through the Unspecified extension) with Saved status
    /// and a fresh Guid. Admin mode is reset so by default saving ends the previous status. The
    /// record is added to the list only when the form is saved.
    /// </summary>
    private void SelectNewCareStatus()
    {
        addingNewCareStatus = true;
        adminMode = false;
        selectedCareStatus = new CareStatus()
        {
            EffectiveDate = DateTime.Today.Unspecified(),
            SubmissionStatus = SubmissionStatus.Saved,
            Guid = Guid.NewGuid(),
        };
    }

    /// <summary>
    /// Only users with Write on the join date area can open a row; everyone else just sees the
    /// grid.
    /// </summary>
    private async Task HandleRowClick(GridRowClickEventArgs args)
    {
        var careStatus = (CareStatus)args.Item;
        if (StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Write))
        {
            await SelectCareStatus(careStatus);
        }
    }

    /// <summary>
    /// Opens an existing record for editing. It takes the JSON snapshot used by cancel, resets both
    /// modes, and loads each linked submission with its own awaited API call, one after another.
    /// StateHasChanged is needed because this also runs from HandleAdminModeChanges when a
    /// correction is switched off.
    /// </summary>
    private async Task SelectCareStatus(CareStatus careStatus)
    {
        selectedCareStatus = careStatus;
        uneditedCareStatus = JsonConvert.SerializeObject(careStatus);
        addingNewCareStatus = false;
        adminMode = false;
        selectedSubmissions.Clear();

        foreach (var id in selectedCareStatus.Submissions.Select(s => s.Id))
        {
            selectedSubmissions.Add(await ApiService.GetAsync<Submission, SubmissionViewModel>(id, "viewmodel"));
        }

        currentSubmission = selectedSubmissions.OrderByDescending(s => s.TransferDate).FirstOrDefault();
        StateHasChanged();
    }


    /// <summary>
    /// Runs when the admin switch changes and reads adminMode as already updated by the switch's
    /// ValueChanged. New records ignore it, since there the switch only affects saving. Turning it
    /// on for an Accepted record sets the original aside and edits a CloneForChange copy. Turning
    /// it off with a record set aside reopens the original through SelectCareStatus, which also
    /// drops the clone's edits. For a record that is not Accepted, turning it on only unlocks the
    /// fields for in-place editing.
    /// </summary>
    private async Task HandleAdminModeChanges()
    {
        if (addingNewCareStatus) return;

        if (adminMode && selectedCareStatus!.SubmissionStatus == SubmissionStatus.Accepted)
        {
            originalCareStatus = selectedCareStatus;
            selectedCareStatus = originalCareStatus.CloneForChange();
            selectedSubmissions.Clear();
        }
        else if (originalCareStatus is not null)
        {
            await SelectCareStatus(originalCareStatus);
            originalCareStatus = null;
        }
    }

    /// <summary>
    /// Restores the snapshot into the object the user started from: the set-aside original during a
    /// correction, or else the selected record. New records have no snapshot and are simply
    /// dropped. ObjectCreationHandling.Replace makes Newtonsoft rebuild collections such as
    /// Submissions instead of appending the snapshot's items to the existing ones.
    /// </summary>
    private void CancelSelectedCareStatus()
    {
        if (!addingNewCareStatus && uneditedCareStatus is not null)
            JsonConvert.PopulateObject(uneditedCareStatus, originalCareStatus ?? selectedCareStatus!, new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        selectedCareStatus = null;
        originalCareStatus = null;
        addingNewCareStatus = false;
    }

    /// <summary>
    /// Runs only from the EditForm's OnValidSubmit, so data annotation checks have passed. Editing
    /// an existing record without a correction needs no list change, because the form already wrote
    /// into the object. Every path ends by clearing the selection and revalidating the whole list
    /// for the Alert.
    /// </summary>
    private async Task SaveSelectedCareStatus()
    {
        if (addingNewCareStatus)
        {
            // Terminate previous status [if not admin mode]
            if (!adminMode)
            {
                // A new Close ends the latest program, tracking and care setting records in one
                // step instead of a single type.
                if (selectedCareStatus!.Type == CareStatusType.Close)
                {
                    TerminateCareStatusesForClose(selectedCareStatus.EffectiveDate);
                }
                else
                {
                    // Latest visible record of the same type. It is searched in
                    // ViewableCareStatuses, so accepted Deletes are skipped.
                    var prevStatus = ViewableCareStatuses!
                        .Where(s => s.Type == selectedCareStatus.Type)
                        .OrderByDescending(s => s.EffectiveDate)
                        .FirstOrDefault();
                    if (prevStatus is not null)
                    {
                        // A Saved record has not been submitted yet, so its end date is changed in
                        // place to the day before the new start. For example, a new status
                        // effective on the 15th ends the previous one on the 14th. Records in any
                        // status other than Saved or Accepted are left unchanged.
                        if (prevStatus.SubmissionStatus == SubmissionStatus.Saved)
                        {
                            prevStatus.EndDate = selectedCareStatus.EffectiveDate.AddDays(-1);
                        }
                        else if (prevStatus.SubmissionStatus == SubmissionStatus.Accepted)
                        {
                            // An Accepted record is not edited. A clone ending the day before is
                            // added as a new Saved Add, and the original becomes a canceled Delete
                            // so the grid shows it struck through.
                            Enrollment!.CareStatuses.Add(TerminateCareStatus(prevStatus.CloneForChange(), selectedCareStatus.EffectiveDate.AddDays(-1)));
                            prevStatus.RecordChangeType = SubmissionRecordChangeType.Delete;
                            prevStatus.SubmissionStatus = SubmissionStatus.Canceled;
                        }
                    }
                }
            }
            // Add new status
            Enrollment!.CareStatuses.Add(selectedCareStatus);
        }
        else if (originalCareStatus is not null)
        {
            // Correction of an accepted record: the original becomes a canceled Delete and the
            // edited clone is appended as its replacement.
            originalCareStatus.RecordChangeType = SubmissionRecordChangeType.Delete;
            originalCareStatus.SubmissionStatus = SubmissionStatus.Canceled;
            Enrollment!.CareStatuses.Add(selectedCareStatus!);
        }

        adminMode = false;
        addingNewCareStatus = false;
        originalCareStatus = null;
        selectedCareStatus = null;

        validationMessages = ValidationService.Validate(Enrollment!.CareStatuses);
        StateHasChanged();
    }

    /// <summary>
    /// Finds, for each of the Enrollment, EnrollmentTracking and CareSetting types, the Add record
    /// with the latest effective date and ends it on endDate. Unlike the single-type path, the end
    /// date equals the Close's effective date instead of the day before. An Accepted record gets a
    /// terminated clone plus a canceled Delete marker. Any other status has its EndDate set in
    /// place. A type with no Add record is skipped.
    /// </summary>
    private void TerminateCareStatusesForClose(DateTime endDate)
    {
        var program = Enrollment!.CareStatuses
            .Where(s => s.Type == CareStatusType.Enrollment)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .OrderByDescending(s => s.EffectiveDate)
            .FirstOrDefault();
        var tracking = Enrollment.CareStatuses
            .Where(s => s.Type == CareStatusType.EnrollmentTracking)
            .OrderByDescending(s => s.EffectiveDate)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .FirstOrDefault();
        var care = Enrollment.CareStatuses
            .Where(s => s.Type == CareStatusType.CareSetting)
            .Where(s => s.RecordChangeType == SubmissionRecordChangeType.Add)
            .OrderByDescending(s => s.EffectiveDate)
            .FirstOrDefault();

        if (program is not null)
        {
            if (program.SubmissionStatus == SubmissionStatus.Accepted)
            {
                var newStatus = TerminateCareStatus(program.CloneForChange(), endDate);
                Enrollment.CareStatuses.Add(newStatus!);
                program.RecordChangeType = SubmissionRecordChangeType.Delete;
                program.SubmissionStatus = SubmissionStatus.Canceled;
            }
            else
            {
                program.EndDate = endDate;
            }
        }

        if (tracking is not null)
        {
            if (tracking.SubmissionStatus == SubmissionStatus.Accepted)
            {
                var newStatus = TerminateCareStatus(tracking.CloneForChange(), endDate);
                Enrollment.CareStatuses.Add(newStatus!);
                tracking.RecordChangeType = SubmissionRecordChangeType.Delete;
                tracking.SubmissionStatus = SubmissionStatus.Canceled;
            }
            else
            {
                tracking.EndDate = endDate;
            }
        }

        if (care is not null)
        {
            if (care.SubmissionStatus == SubmissionStatus.Accepted)
            {
                var newStatus = TerminateCareStatus(care.CloneForChange(), endDate);
                Enrollment.CareStatuses.Add(newStatus!);
                care.RecordChangeType = SubmissionRecordChangeType.Delete;
                care.SubmissionStatus = SubmissionStatus.Canceled;
            }
            else
            {
                care.EndDate = endDate;
            }
        }
    }

    /// <summary>
    /// Turns the given record into a Saved Add ending on endDate and returns that same object.
    /// Callers pass a CloneForChange copy, so the accepted original stays as it was apart from the
    /// Delete marking they apply afterwards.
    /// </summary>
    private CareStatus TerminateCareStatus(CareStatus careStatus, DateTime endDate)
    {
        careStatus.RecordChangeType = SubmissionRecordChangeType.Add;
        careStatus.SubmissionStatus = SubmissionStatus.Saved;
        careStatus.EndDate = endDate;
        return careStatus;
    }

    /// <summary>
    /// Removes the row from the list outright instead of marking it Delete, then revalidates so the
    /// Alert reflects the removal. The Delete button that triggers it is rendered only with Delete
    /// permission.
    /// </summary>
    private async Task DeleteCareStatus(GridCommandEventArgs args)
    {
        Enrollment!.CareStatuses.Remove((CareStatus)args.Item);
        validationMessages = ValidationService.Validate(Enrollment.CareStatuses);
    }

    /// <summary>
    /// Sets the grid's starting state: rows grouped by Type, newest effective date first, with ties
    /// ordered by RecordChangeType. The grid is rendered with Sortable and Groupable off, so this
    /// layout is the one users see.
    /// </summary>
    private void OnGridStateInitHandler(GridStateEventArgs<CareStatus> args)
    {
        args.GridState = new GridState<CareStatus>
        {
            GroupDescriptors = new List<GroupDescriptor> {
                new GroupDescriptor() { Member = "Type", MemberType = typeof(CareStatusType) }
            },
            SortDescriptors = new List<SortDescriptor> {
                new SortDescriptor() { Member = "EffectiveDate", SortDirection = ListSortDirection.Descending },
                new SortDescriptor() { Member = "RecordChangeType", SortDirection = ListSortDirection.Ascending },
            }
        };
    }

    /// <summary>
    /// Strikes through the Dates, Status and Notes cells of Delete rows; the other columns do not
    /// attach this handler.
    /// </summary>
    private void OverrideCareStatusCellRender(GridCellRenderEventArgs args)
    {
        if (((CareStatus)args.Item).RecordChangeType == SubmissionRecordChangeType.Delete)
        {
            args.Class = "line-through";
        }
    }

    /// <summary>
    /// The sequence numbers below are hand-assigned and must stay unique and fixed within each
    /// builder, because Blazor diffs render trees by them. Each RenderFragment gets its own
    /// builder, which is why helpers can reuse low numbers.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        // The summary text is the dialog's trigger: clicking it validates the list and shows the
        // window.
        builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCareStatusDialog));
        builder.AddAttribute(2, "class", "link");
        builder.AddContent(3, Enrollment!.CurrentCareStatusDisplay);
        // Flags the summary when any status in the list has an Error submission status, so
        // problems are visible without opening the dialog.
        if (Enrollment.CareStatuses.Any(s => s.SubmissionStatus == SubmissionStatus.Error))
        {
            builder.AddMarkupContent(4, "<span class=\"danger\"> (ERROR)</span>");
        }
        builder.CloseElement();

        builder.OpenComponent<TelerikWindow>(6);
        builder.AddComponentParameter(7, "Width", "95%");
        builder.AddComponentParameter(8, "Height", "95%");
        builder.AddComponentParameter(9, "Centered", true);
        builder.AddComponentParameter(10, "Draggable", false);
        builder.AddComponentParameter(11, "Modal", true);
        builder.AddComponentParameter(12, "Visible", Visible);
        // Keeps Visible in sync when the window closes itself, which the code only updates locally
        // without raising either callback.
        builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => Visible = value));
        builder.AddAttribute(14, "WindowTitle", (RenderFragment)RenderWindowTitle);
        builder.AddAttribute(22, "WindowActions", (RenderFragment)RenderWindowActions);
        builder.AddAttribute(38, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowTitle(RenderTreeBuilder builder)
    {
        // Produces "Name (external id), Active: date, Intake: date", with "None" for a missing
        // date.
        builder.AddContent(15, Member is null ? null : MemberExtensions.FormatFullName(Member));
        builder.AddContent(16, " (");
        builder.AddContent(17, Member?.ExternalMemberId);
        builder.AddMarkupContent(18, "),\n        Active: ");
        builder.AddContent(19, Enrollment?.ActiveDate?.ToShortDateString() ?? "None");
        builder.AddContent(20, ", Intake: ");
        builder.AddContent(21, Enrollment?.IntakeDate?.ToShortDateString() ?? "None");
    }

    private void RenderWindowActions(RenderTreeBuilder builder)
    {
        // Add New needs Read on either area; Save needs Write on the join date area or Read on the
        // care setting area.
        if (StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Read) || StateService.HasPermission(SecureArea.EnrollmentCareSetting, AccessLevel.Read))
        {
            builder.OpenComponent<WindowAction>(23);
            builder.AddComponentParameter(24, "Icon", SvgIcon.Plus);
            builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewCareStatus));
            builder.AddComponentParameter(26, "Title", "Add New");
            // All three actions are hidden while a record is open, so the form has to be finished
            // with OK or X before the dialog can be saved or closed.
            builder.AddComponentParameter(27, "Hidden", selectedCareStatus is not null);
            builder.CloseComponent();
        }
        if (StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Write) || StateService.HasPermission(SecureArea.EnrollmentCareSetting, AccessLevel.Read))
        {
            builder.OpenComponent<WindowAction>(28);
            builder.AddComponentParameter(29, "Icon", SvgIcon.Save);
            builder.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveCareStatuses));
            builder.AddComponentParameter(31, "Title", "Save");
            builder.AddComponentParameter(32, "Hidden", selectedCareStatus is not null);
            builder.CloseComponent();
        }
        builder.OpenComponent<WindowAction>(33);
        builder.AddComponentParameter(34, "Name", "Close");
        builder.AddComponentParameter(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
        builder.AddComponentParameter(36, "Title", "Cancel");
        builder.AddComponentParameter(37, "Hidden", selectedCareStatus is not null);
        builder.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder builder)
    {
        // While a record is selected only the edit form is rendered; the early return keeps the
        // Alert and grid out of the same render.
        if (selectedCareStatus is not null)
        {
            builder.OpenComponent<EditForm>(39);
            builder.AddComponentParameter(40, "Model", selectedCareStatus);
            builder.AddComponentParameter(41, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSelectedCareStatus));
            // The form content ignores the EditContext and binds directly to selectedCareStatus
            // through the field callbacks.
            builder.AddAttribute(42, "ChildContent", (RenderFragment<EditContext>)(context => RenderCareStatusForm));
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<Alert>(281);
        builder.AddComponentParameter(282, "ValidationMessages", validationMessages);
        builder.CloseComponent();

        builder.OpenComponent<TelerikGrid<CareStatus>>(283);
        // Data is the filtered sequence from ViewableCareStatuses, re-evaluated on each render, so
        // records added or marked by the save methods show up at once.
        builder.AddComponentParameter(284, "Data", ViewableCareStatuses);
        builder.AddComponentParameter(285, "Size", ThemeConstants.Grid.Size.Small);
        builder.AddComponentParameter(286, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, HandleRowClick));
        builder.AddComponentParameter(287, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteCareStatus));
        builder.AddComponentParameter(288, "Class", "no-scroll");
        builder.AddComponentParameter(289, "Sortable", false);
        builder.AddComponentParameter(290, "Groupable", false);
        builder.AddComponentParameter(291, "SortMode", Telerik.Blazor.SortMode.Multiple);
        builder.AddComponentParameter(292, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<CareStatus>>(this, OnGridStateInitHandler));
        builder.AddAttribute(293, "GridColumns", (RenderFragment)RenderCareStatusColumns);
        builder.CloseComponent();
    }

    private void RenderCareStatusColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(294);
        builder.AddComponentParameter(295, "Field", "Type");
        builder.AddComponentParameter(296, "Visible", (bool?)false);
        // The hidden Type column exists only for grouping; its group header shows the enum's
        // display name instead of the raw value.
        builder.AddAttribute(297, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => headerBuilder =>
            headerBuilder.AddContent(298, Extensions.GetDisplayName((Enum)(CareStatusType)context.Value, false))));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(300);
        builder.AddComponentParameter(301, "Title", "Dates");
        builder.AddComponentParameter(302, "Width", "15%");
        builder.AddComponentParameter(303, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCareStatusCellRender);
        builder.AddAttribute(304, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var careStatus = (CareStatus)context;
            cellBuilder.OpenElement(305, "span");
            cellBuilder.AddContent(306, careStatus.EffectiveDate.ToShortDateString());
            // Close rows show only their effective date. Other types show "start - end", with "?"
            // when there is no end date yet.
            if (careStatus.Type != CareStatusType.Close)
            {
                cellBuilder.AddContent(307, " - ");
                cellBuilder.AddContent(308, careStatus.EndDate?.ToShortDateString() ?? "?");
            }
            cellBuilder.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(310);
        builder.AddComponentParameter(311, "Title", "Status");
        builder.AddComponentParameter(312, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCareStatusCellRender);
        builder.AddAttribute(313, "Template", (RenderFragment<object>)(context => cellBuilder =>
            cellBuilder.AddContent(314, MemberExtensions.GetStatus((CareStatus)context))));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(316);
        builder.AddComponentParameter(317, "Field", "Notes");
        builder.AddComponentParameter(318, "OnCellRender", (Action<GridCellRenderEventArgs>)OverrideCareStatusCellRender);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(320);
        builder.AddComponentParameter(321, "Field", "Status");
        builder.AddAttribute(322, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var careStatus = (CareStatus)context;
            cellBuilder.AddContent(323, Extensions.GetDisplayName((Enum)careStatus.SubmissionStatus, false));
            cellBuilder.AddMarkupContent(324, " (");
            // Appends the first letter of the change type's name, so an Add reads "(A)" and a
            // Delete reads "(D)", which matches the correction banner's wording.
            cellBuilder.AddContent(325, careStatus.RecordChangeType.ToString()[0]);
            cellBuilder.AddMarkupContent(326, ")\n");
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(328);
        builder.AddComponentParameter(329, "Title", "Submission");
        builder.AddComponentParameter(330, "Field", "CimStatus");
        builder.AddAttribute(331, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            var careStatus = (CareStatus)context;
            cellBuilder.AddContent(332, Extensions.GetDisplayName<SubmissionStatus>(careStatus.CimStatus));
            // Error code badges appear only when CimStatus is Error and the record has a
            // CurrentErrors list.
            if (careStatus.CimStatus == SubmissionStatus.Error && careStatus.CurrentErrors != null)
            {
                foreach (var errorCode in careStatus.CurrentErrors)
                {
                    AddErrorCode(cellBuilder, 333, errorCode);
                }
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridCommandColumn>(339);
        builder.AddComponentParameter(340, "Width", "100px");
        builder.AddAttribute(341, "ChildContent", (RenderFragment<object>)(context => commandBuilder =>
        {
            if (StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Delete))
            {
                commandBuilder.OpenComponent<GridCommandButton>(342);
                commandBuilder.AddComponentParameter(343, "Command", "Delete");
                commandBuilder.AddComponentParameter(344, "Icon", SvgIcon.Trash);
                commandBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the edit form for selectedCareStatus: an admin banner, cancel and submit buttons,
    /// then two columns. The left column holds type, dates, type-specific fields and notes; the
    /// right column holds change type, submission status and linked submissions. The Locked and
    /// permission checks decide which inputs are enabled.
    /// </summary>
    private void RenderCareStatusForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<DataAnnotationsValidator>(43);
        builder.CloseComponent();

        // The admin banner and switch appear only with Admin on the join date area. The switch is
        // left out for Submitted records, which the banner says cannot be corrected until accepted
        // or rejected.
        if (StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Admin))
        {
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "alert alert-warning");
            builder.OpenElement(46, "label");
            builder.AddAttribute(47, "style", "font-weight: 400;");
            if (selectedCareStatus!.SubmissionStatus != SubmissionStatus.Submitted)
            {
                builder.OpenComponent<TelerikSwitch<bool>>(48);
                builder.AddComponentParameter(49, "OnChange", EventCallback.Factory.Create<object>(this, HandleAdminModeChanges));
                builder.AddComponentParameter(50, "Value", adminMode);
                builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => adminMode = value));
                builder.AddComponentParameter(52, "ValueExpression", (Expression<Func<bool>>)(() => adminMode));
                builder.CloseComponent();
            }
            if (addingNewCareStatus)
            {
                builder.AddMarkupContent(53, "<b> New Record Only:</b>\n                                 Do not terminate the previous status when saving.\n");
            }
            else
            {
                builder.AddMarkupContent(54, "<b> Correction Mode</b>");
                // The Accepted check also looks at originalCareStatus because, once correction
                // mode is on, the form shows the clone and the original is held aside.
                if (selectedCareStatus.SubmissionStatus == SubmissionStatus.Accepted || originalCareStatus?.SubmissionStatus == SubmissionStatus.Accepted)
                {
                    builder.AddMarkupContent(55, ": This accepted record will be resubmitted as a (D)elete, and the corrected record submitted as an (A)dd.\n");
                }
                else if (selectedCareStatus.SubmissionStatus == SubmissionStatus.Submitted)
                {
                    builder.AddMarkupContent(56, ": This record cannot be corrected until it has been accepted or rejected.\n");
                }
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        // The X button cancels the edit without validating; only the OK submit button goes through
        // EditForm validation into SaveSelectedCareStatus.
        builder.OpenComponent<TelerikButton>(57);
        builder.AddComponentParameter(58, "Class", "float-end");
        builder.AddComponentParameter(59, "Icon", SvgIcon.X);
        builder.AddComponentParameter(60, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelSelectedCareStatus));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(62);
        builder.AddComponentParameter(63, "Class", "float-end");
        builder.AddComponentParameter(64, "ButtonType", Telerik.Blazor.ButtonType.Submit);
        builder.AddComponentParameter(65, "Icon", SvgIcon.Check);
        builder.AddAttribute(66, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(67, "OK")));
        builder.CloseComponent();

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "container");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "row");

        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "col");

        // Type can only be chosen while adding; existing records keep their type even in admin
        // mode.
        AddStackedEditField(builder, 75, "Type", fieldBuilder =>
            AddDropDownList(fieldBuilder, AvailableStatusTypes, addingNewCareStatus,
                selectedCareStatus!.Type, value => selectedCareStatus!.Type = value, () => selectedCareStatus!.Type));

        AddStackedEditField(builder, 88, "Effective Date", fieldBuilder =>
        {
            fieldBuilder.OpenComponent<TelerikDatePicker<DateTime>>(91);
            fieldBuilder.AddComponentParameter(92, "Class", "garmelin-datepicker");
            // Effective dates are capped at today, and for Close records floored by
            // MinEffectiveDate.
            fieldBuilder.AddComponentParameter(93, "Enabled", !Locked);
            fieldBuilder.AddComponentParameter(94, "Max", DateTime.Today);
            fieldBuilder.AddComponentParameter(95, "Min", MinEffectiveDate);
            fieldBuilder.AddComponentParameter(96, "Value", selectedCareStatus!.EffectiveDate);
            fieldBuilder.AddComponentParameter(97, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => selectedCareStatus!.EffectiveDate = value));
            fieldBuilder.AddComponentParameter(98, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedCareStatus!.EffectiveDate));
            fieldBuilder.CloseComponent();
        });

        // Close records have no end date field, matching the grid's Dates column, which shows only
        // their effective date.
        if (selectedCareStatus!.Type != CareStatusType.Close)
        {
            AddStackedEditField(builder, 99, "End Date", fieldBuilder =>
            {
                fieldBuilder.OpenComponent<TelerikDatePicker<DateTime?>>(102);
                fieldBuilder.AddComponentParameter(103, "Class", "garmelin-datepicker");
                fieldBuilder.AddComponentParameter(104, "Enabled", !Locked);
                fieldBuilder.AddComponentParameter(105, "Value", selectedCareStatus!.EndDate);
                fieldBuilder.AddComponentParameter(106, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => selectedCareStatus!.EndDate = value));
                fieldBuilder.AddComponentParameter(107, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedCareStatus!.EndDate));
                fieldBuilder.CloseComponent();
            });
        }

        // Shows the status fields for the selected type. Changing the Type dropdown re-renders the
        // form with the other type's fields, and values typed for the old type stay on the object.
        switch (selectedCareStatus.Type)
        {
            case CareStatusType.CareSetting:
                AddStackedEditField(builder, 108, "Status", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<CareSettingStatus>(true), !Locked,
                        selectedCareStatus!.CareSettingStatus, value => selectedCareStatus!.CareSettingStatus = value, () => selectedCareStatus!.CareSettingStatus));
                break;
            case CareStatusType.Enrollment:
                AddStackedEditField(builder, 120, "Status", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<ProgramStatus>(true), !Locked,
                        selectedCareStatus!.ProgramStatus, value => selectedCareStatus!.ProgramStatus = value, () => selectedCareStatus!.ProgramStatus));
                AddStackedEditField(builder, 133, "MOU", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<MouStatus>(true), !Locked,
                        selectedCareStatus!.MouStatus, value => selectedCareStatus!.MouStatus = value, () => selectedCareStatus!.MouStatus));
                AddStackedEditField(builder, 146, "Transition/Diversion", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<TransitionDiversionStatus>(true), !Locked,
                        selectedCareStatus!.TransitionDiversionStatus, value => selectedCareStatus!.TransitionDiversionStatus = value, () => selectedCareStatus!.TransitionDiversionStatus));
                AddStackedEditField(builder, 159, "Self Determination", fieldBuilder =>
                {
                    fieldBuilder.OpenComponent<TelerikCheckBox<bool>>(162);
                    fieldBuilder.AddComponentParameter(163, "Enabled", !Locked);
                    fieldBuilder.AddComponentParameter(164, "Value", selectedCareStatus!.SelfDetermination);
                    fieldBuilder.AddComponentParameter(165, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => selectedCareStatus!.SelfDetermination = value));
                    fieldBuilder.AddComponentParameter(166, "ValueExpression", (Expression<Func<bool>>)(() => selectedCareStatus!.SelfDetermination));
                    fieldBuilder.CloseComponent();
                });
                AddStackedEditField(builder, 168, "MFP", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<MfpStatus>(false), !Locked,
                        selectedCareStatus!.MfpStatus, value => selectedCareStatus!.MfpStatus = value, () => selectedCareStatus!.MfpStatus));
                break;
            case CareStatusType.EnrollmentTracking:
                AddStackedEditField(builder, 180, "Status", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<OpenStatus>(true), !Locked,
                        selectedCareStatus!.OpenStatus, value => selectedCareStatus!.OpenStatus = value, () => selectedCareStatus!.OpenStatus));
                break;
            case CareStatusType.Close:
                AddStackedEditField(builder, 192, "Status", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<CloseStatus>(true), !Locked,
                        selectedCareStatus!.CloseStatus, value => selectedCareStatus!.CloseStatus = value, () => selectedCareStatus!.CloseStatus));
                AddStackedEditField(builder, 205, "Close Reason", fieldBuilder =>
                    AddDropDownList(fieldBuilder, Extensions.GetEnumModels<CloseReason>(true), !Locked,
                        selectedCareStatus!.CloseReason, value => selectedCareStatus!.CloseReason = value, () => selectedCareStatus!.CloseReason));
                break;
        }

        // Notes stay enabled even when Locked, so notes can be changed on records whose other
        // fields are locked.
        AddStackedEditField(builder, 217, "Notes", fieldBuilder =>
        {
            fieldBuilder.OpenComponent<TelerikTextArea>(220);
            fieldBuilder.AddComponentParameter(221, "Class", "garmelin-textarea");
            fieldBuilder.AddComponentParameter(222, "Enabled", true);
            fieldBuilder.AddComponentParameter(223, "Value", selectedCareStatus!.Notes);
            fieldBuilder.AddComponentParameter(224, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedCareStatus!.Notes = value));
            fieldBuilder.AddComponentParameter(225, "ValueExpression", (Expression<Func<string>>)(() => selectedCareStatus!.Notes));
            fieldBuilder.CloseComponent();
        });

        builder.CloseElement();

        builder.OpenElement(227, "div");
        builder.AddAttribute(228, "class", "col");

        // Change Type and Submission Status can be edited only by admins on an unlocked record,
        // i.e. a new record or one in correction mode.
        AddStackedEditField(builder, 229, "Change Type", fieldBuilder =>
            AddDropDownList(fieldBuilder, Extensions.GetEnumModels<SubmissionRecordChangeType>(true),
                !Locked && StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Admin),
                selectedCareStatus!.RecordChangeType, value => selectedCareStatus!.RecordChangeType = value, () => selectedCareStatus!.RecordChangeType));

        AddStackedEditField(builder, 242, "Status", fieldBuilder =>
            AddDropDownList(fieldBuilder, Extensions.GetEnumModels<SubmissionStatus>(true),
                !Locked && StateService.HasPermission(SecureArea.EnrollmentJoinDate, AccessLevel.Admin),
                selectedCareStatus!.SubmissionStatus, value => selectedCareStatus!.SubmissionStatus = value, () => selectedCareStatus!.SubmissionStatus));

        // The submissions panel appears only when the record links to at least one submission.
        if (selectedCareStatus.Submissions.Count > 0)
        {
            builder.OpenComponent<StackedField>(254);
            builder.AddComponentParameter(255, "Label", "Submissions");
            builder.AddAttribute(256, "ChildContent", (RenderFragment)RenderSubmissionsGrid);
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSubmissionsGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<SubmissionViewModel>>(257);
        // Lists the loaded submissions newest TransferDate first; the no-click class is set on
        // this grid and no row click handler is attached.
        builder.AddComponentParameter(258, "Data", selectedSubmissions.OrderByDescending(s => s.TransferDate));
        builder.AddComponentParameter(259, "Size", ThemeConstants.Grid.Size.Small);
        builder.AddComponentParameter(260, "Class", "no-click");
        builder.AddAttribute(261, "GridColumns", (RenderFragment)RenderSubmissionColumns);
        builder.CloseComponent();
    }

    private void RenderSubmissionColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(262);
        builder.AddComponentParameter(263, "Title", "Batch");
        builder.AddAttribute(264, "Template", (RenderFragment<object>)(model => cellBuilder =>
            cellBuilder.AddContent(265, ((SubmissionViewModel)model).BatchIdentifier.ToString().PadLeft(3, '0'))));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(267);
        builder.AddComponentParameter(268, "Title", "Transfer Date");
        builder.AddComponentParameter(269, "Field", "TransferDate");
        builder.AddComponentParameter(270, "DisplayFormat", "{0:M/d/yyyy}");
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(272);
        builder.AddComponentParameter(273, "Title", "Batch Status");
        builder.AddAttribute(274, "Template", (RenderFragment<object>)(model => cellBuilder =>
        {
            var submission = (SubmissionViewModel)model;
            // Error codes come from the submission's return records matching this care status's
            // SourceId, and they are listed only when the batch status is Error.
            var errorCodes = submission.GetReturnRecords(selectedCareStatus!.SourceId).Select(r => r.ErrorCode);
            cellBuilder.AddContent(275, Extensions.GetDisplayName((Enum)submission.Status, false));
            if (submission.Status == SubmissionStatus.Error)
            {
                foreach (var errorCode in errorCodes)
                {
                    AddErrorCode(cellBuilder, 276, errorCode);
                }
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps content in a StackedEditField labelled with the given text. It uses sequence,
    /// sequence+1 and sequence+2, so callers space their starting numbers apart, e.g. 75 then 88.
    /// </summary>
    private static void AddStackedEditField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
    {
        builder.OpenComponent<StackedEditField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddAttribute(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders a Telerik dropdown over EnumModel-style items, showing DisplayField and binding
    /// ValueField to the value. Its sequence numbers restart at 0 because it is always called
    /// inside a field's own RenderFragment builder.
    /// </summary>
    private void AddDropDownList<TItem, TValue>(RenderTreeBuilder builder, IEnumerable<TItem> data, bool enabled, TValue value, Action<TValue> valueChanged, Expression<Func<TValue>> valueExpression)
    {
        builder.OpenComponent<TelerikDropDownList<TItem, TValue>>(0);
        builder.AddComponentParameter(1, "Class", "garmelin-dropdownlist");
        builder.AddComponentParameter(2, "Data", data);
        builder.AddComponentParameter(3, "TextField", "DisplayField");
        builder.AddComponentParameter(4, "ValueField", "ValueField");
        builder.AddComponentParameter(5, "Enabled", enabled);
        builder.AddComponentParameter(6, "Value", value);
        builder.AddComponentParameter(7, "ValueChanged", EventCallback.Factory.Create<TValue>(this, valueChanged));
        builder.AddComponentParameter(8, "ValueExpression", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Draws one error code as a small red badge whose tooltip is the code's description from
    /// MemberExtensions. It uses sequence through sequence+4, so callers leave that range free.
    /// </summary>
    private static void AddErrorCode(RenderTreeBuilder builder, int sequence, string errorCode)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "title", MemberExtensions.GetSubmissionErrorDescription(errorCode));
        builder.AddAttribute(sequence + 2, "class", "block-red float-end");
        builder.AddAttribute(sequence + 3, "style", "width:50px");
        builder.AddContent(sequence + 4, errorCode);
        builder.CloseElement();
    }
}
