/*
 * Renders a modal editor for one UserTask by building the Blazor render tree by hand. Nothing is
 * drawn until OnInitializedAsync has loaded the current user and time zone and set readyToBind.
 * BuildRenderTree lays out three parts: the task window, a nested note dialog when one is
 * requested, and a new-comment window. BuildTaskForm and BuildFormContent fill the task window,
 * using AddStackedEditField and AddStackedField for the labelled rows. Field edits are written
 * straight into the UserTask object the parent passed in. CompleteTask and VoidTask both go
 * through SaveTask, which runs CustomValidate before a single PutAsync and then notifies the
 * parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

/// <summary>
/// Derives from MComponent, whose StateService supplies the settings lists and permission checks
/// used throughout the form.
/// </summary>
public class TaskEditDialog : MComponent
{
    /// <summary>
    /// The task being edited. Every input writes into it directly, and OnInitializedAsync treats a
    /// null Id as a new task.
    /// </summary>
    [Parameter]
    public UserTask UserTask { get; set; }
    
    /// <summary>
    /// Raised after a successful PutAsync in SaveTask, including saves started by the Complete and
    /// Void buttons.
    /// </summary>
    [Parameter]
    public EventCallback OnUserTaskSavedCallback { get; set; }
    
    /// <summary>
    /// Raised only by the window's Close action. The main window keeps Visible fixed at true, so it
    /// stays on screen for as long as the parent keeps rendering this component.
    /// </summary>
    [Parameter]
    public EventCallback OnUserTaskCanceledCallback { get; set; }

    /// <summary>
    /// When true, the related note shows as plain text instead of a link and the Void button is not
    /// rendered.
    /// </summary>
    [Parameter]
    public bool HideNotePopup { get; set; }

    /// <summary>
    /// Cascaded dialog service, used only for the confirmation prompt in CompleteTask.
    /// </summary>
    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }
    
    [Inject]
    IJSRuntime JsRuntime { get; set; }
    
    [Inject]
    AuthenticationService AuthenticationService { get; set; }
    
    [Inject]
    IApiService ApiService { get; set; }

    /// <summary>
    /// Captured from the CustomValidator rendered inside the EditForm. CustomValidate and the save
    /// paths call it, so they rely on the form having rendered at least once.
    /// </summary>
    private CustomValidator customValidator;
    private EditForm taskForm;

    /// <summary>
    /// Stays false until OnInitializedAsync finishes, so BuildRenderTree emits nothing while the
    /// user and time zone are still loading.
    /// </summary>
    private bool readyToBind;

    /// <summary>
    /// Every UTC timestamp in the form (created, voided, completed and comment dates) is converted
    /// with this zone before display.
    /// </summary>
    private TimeZoneInfo currentUserTimeZone;

    private AppUser currentAppUser;

    /// <summary>
    /// A non-null id makes BuildRenderTree render a NoteEditDialog for that note. It is cleared
    /// again when that dialog saves or cancels.
    /// </summary>
    private string relatedNoteId;

    /// <summary>
    /// Drives the Visible parameter of the New Comment window. VisibleChanged writes back into it
    /// when the window changes its own visibility.
    /// </summary>
    private bool newCommentVisible;

    /// <summary>
    /// Text bound to the comment text area. NewComment resets it to empty each time the window
    /// opens.
    /// </summary>
    private string newComment = "";
    
    /// <summary>
    /// These are the ValueExpression targets for the Assigned To combo box and the Watchers
    /// multi-select. The values those controls display are read from UserTask, and the change
    /// handlers keep these fields updated alongside it.
    /// </summary>
    private string assignedToId;
    private List<string> watcherIds = new List<string>();

    /// <summary>
    /// Guards SaveTask against re-entry and disables the Complete and Save buttons while a save is
    /// running.
    /// </summary>
    private bool taskSaving = false;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning here leaves the component empty rather than rendering before the user and time
        // zone exist.
        if (!readyToBind)
            return;

        // Read-only applies when StateService reports read-only access to Tasks, or when the task
        // is already completed or voided. It hides the title-bar Save action and makes most fields
        // render as text or disabled.
        var readOnly = StateService.HasReadOnly(SecureArea.Tasks)
                       || UserTask.CompletedDate.HasValue
                       || UserTask.VoidedDate.HasValue;

        // Defines the top-aligned class, used as the PopupClass of the scheduled date-time picker
        // to pin its popup to the top of the viewport.
        builder.AddMarkupContent(0, "<style>\n        .top-aligned {\n            position: fixed;\n            top: 0;\n        }\n    </style>");

        // Main task window, shown whenever this component renders. Its body is built by
        // BuildTaskForm.
        builder.OpenComponent<TelerikWindow>(1);
        builder.AddComponentParameter(2, "Width", "810px");
        builder.AddComponentParameter(3, "Height", "100%");
        builder.AddComponentParameter(4, "Centered", true);
        builder.AddComponentParameter(5, "Draggable", false);
        builder.AddComponentParameter(6, "Modal", true);
        builder.AddComponentParameter(7, "Visible", true);
        builder.AddComponentParameter(8, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(9, "Task")));
        builder.AddComponentParameter(10, "WindowActions", (RenderFragment)(actions =>
        {
            // The title-bar Save shares the SaveTask handler, so the taskSaving guard also blocks
            // double submission from here.
            actions.OpenComponent<WindowAction>(11);
            actions.AddComponentParameter(12, "Icon", SvgIcon.Save);
            actions.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTask));
            actions.AddComponentParameter(14, "Title", "Save");
            actions.AddComponentParameter(15, "Hidden", readOnly);
            actions.CloseComponent();

            // CloseDialog only raises the cancel callback. Edits already written into UserTask are
            // not undone.
            actions.OpenComponent<WindowAction>(17);
            actions.AddComponentParameter(18, "Name", "Close");
            actions.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
            actions.CloseComponent();
        }));
        builder.AddComponentParameter(20, "WindowContent", (RenderFragment)(content => BuildTaskForm(content, readOnly)));
        builder.CloseComponent();

        // Clicking the related-note link sets relatedNoteId. This renders a NoteEditDialog with
        // HideUserTaskPopup set, and its save or cancel callbacks clear the id again.
        if (relatedNoteId != null)
        {
            // Sequence numbers here continue after the form's range (21 to 252), so every frame
            // built by this component keeps a distinct, constant number for render diffing.
            builder.OpenComponent<NoteEditDialog>(253);
            builder.AddComponentParameter(254, "NoteId", relatedNoteId);
            builder.AddComponentParameter(255, "HideUserTaskPopup", true);
            builder.AddComponentParameter(256, "OnNoteSavedCallback", EventCallback.Factory.Create(this, NoteSaved));
            builder.AddComponentParameter(257, "OnNoteCancelledCallback", EventCallback.Factory.Create(this, NoteCancelled));
            builder.CloseComponent();
        }

        // New Comment window. It stays in the tree at all times, and only newCommentVisible
        // decides whether it shows.
        builder.OpenComponent<TelerikWindow>(258);
        builder.AddComponentParameter(259, "Width", "400px");
        builder.AddComponentParameter(260, "Centered", true);
        builder.AddComponentParameter(261, "Draggable", false);
        builder.AddComponentParameter(262, "Modal", true);
        builder.AddComponentParameter(263, "Visible", newCommentVisible);
        builder.AddComponentParameter(264, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { newCommentVisible = value; }));
        builder.AddComponentParameter(265, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(266, "New Comment")));
        // The Close action has no OnClick, so closing is reported through VisibleChanged above.
        // The typed text remains until NewComment clears it on the next open.
        builder.AddComponentParameter(267, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(268);
            actions.AddComponentParameter(269, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddComponentParameter(270, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<TelerikTextArea>(271);
            content.AddComponentParameter(272, "Class", "garmelin-textarea");
            content.AddComponentParameter(273, "Width", "100%");
            content.AddComponentParameter(274, "AutoSize", true);
            content.AddComponentParameter(275, "Value", newComment);
            content.AddComponentParameter(276, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { newComment = value; }));
            content.AddComponentParameter(277, "ValueExpression", (Expression<Func<string>>)(() => newComment));
            content.CloseComponent();

            content.AddMarkupContent(278, "<div style=\"height:10px;\"></div>");

            // OK hands the text to NewCommentSave, which closes the window and adds the comment to
            // UserTask.
            content.OpenComponent<TelerikButton>(279);
            content.AddComponentParameter(280, "ButtonType", ButtonType.Button);
            content.AddComponentParameter(281, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NewCommentSave));
            content.AddComponentParameter(282, "Class", "float-end");
            content.AddComponentParameter(283, "ChildContent", (RenderFragment)(button => button.AddContent(284, "OK")));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps the fields in an EditForm bound to UserTask and captures the form reference. readOnly
    /// is passed down so each field chooses between an input and display text.
    /// </summary>
    private void BuildTaskForm(RenderTreeBuilder builder, bool readOnly)
    {
        builder.OpenComponent<EditForm>(21);
        builder.AddComponentParameter(22, "Model", UserTask);
        // The EditContext argument is ignored, because the fields bind to UserTask directly rather
        // than through the context.
        builder.AddComponentParameter(23, "ChildContent", (RenderFragment<EditContext>)(context => form => BuildFormContent(form, readOnly)));
        builder.AddComponentReferenceCapture(252, component => taskForm = (EditForm)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out a two-column row: the left column holds the labelled fields and action buttons, and
    /// the right column holds the comments card. The validator and summary come first, so errors
    /// from CustomValidate appear above the fields.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder, bool readOnly)
    {
        builder.OpenComponent<CustomValidator>(24);
        builder.AddComponentReferenceCapture(25, component => customValidator = (CustomValidator)component);
        builder.CloseComponent();

        builder.OpenComponent<ValidationSummary>(27);
        builder.CloseComponent();

        builder.OpenElement(29, "div");
        builder.AddAttribute(30, "class", "row g-3");

        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "col-6");

        // The task type can be chosen only for an editable task whose Id is null or empty.
        // Otherwise its name is shown as text.
        AddStackedEditField(builder, 33, "Type", field =>
        {
            if (UserTask.Id.IsNullOrEmpty() && !readOnly)
            {
                field.OpenComponent<TelerikDropDownList<TaskType, string>>(36);
                field.AddComponentParameter(37, "Class", "garmelin-dropdownlist");
                // Only active task types are offered in the list.
                field.AddComponentParameter(38, "Data", StateService.Settings.TaskTypeList.Where(tt => tt.Active));
                field.AddComponentParameter(39, "TextField", "Name");
                field.AddComponentParameter(40, "ValueField", "Id");
                // OnChange runs TaskTypeChanged, which replaces the whole TaskType from settings.
                // ValueChanged alone would change only the Id on the existing object.
                field.AddComponentParameter(41, "OnChange", EventCallback.Factory.Create<object>(this, TaskTypeChanged));
                field.AddComponentParameter(42, "Value", UserTask.TaskType.Id);
                field.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { UserTask.TaskType.Id = value; }));
                field.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => UserTask.TaskType.Id));
                field.CloseComponent();
            }
            else
                field.AddContent(45, UserTask.TaskType.Name);
        });

        // Read-only shows the description as text. Otherwise the text box limits input to 40
        // characters.
        AddStackedEditField(builder, 47, "Description", field =>
        {
            if (readOnly)
            {
                field.AddContent(50, UserTask.Description);
                return;
            }

            field.OpenComponent<TelerikTextBox>(51);
            field.AddComponentParameter(52, "Width", "250px");
            field.AddComponentParameter(53, "MaxLength", (int?)40);
            field.AddComponentParameter(54, "Class", "garmelin-textbox");
            field.AddComponentParameter(55, "Value", UserTask.Description);
            field.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { UserTask.Description = value; }));
            field.AddComponentParameter(57, "ValueExpression", (Expression<Func<string>>)(() => UserTask.Description));
            field.CloseComponent();
        });

        // Value reads UserTask.AssignedToUserInfo.Id, while changes go through AssignedToChanged,
        // which also updates the watcher list.
        AddStackedEditField(builder, 59, "Assigned To", field =>
        {
            if (!readOnly)
            {
                field.OpenComponent<TelerikComboBox<AppUser, string>>(62);
                field.AddComponentParameter(63, "Class", "garmelin-combobox");
                field.AddComponentParameter(64, "Data", StateService.Settings?.AppUserList);
                field.AddComponentParameter(65, "TextField", "Name");
                field.AddComponentParameter(66, "ValueField", "Id");
                field.AddComponentParameter(67, "Value", UserTask.AssignedToUserInfo.Id);
                field.AddComponentParameter(68, "ValueExpression", (Expression<Func<string>>)(() => assignedToId));
                field.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, AssignedToChanged));
                field.AddComponentParameter(70, "Filterable", true);
                field.AddComponentParameter(71, "FilterOperator", StringFilterOperator.Contains);
                field.AddComponentParameter(72, "Placeholder", "Select a user...");
                field.AddComponentParameter(73, "Width", "250px");
                field.CloseComponent();
            }
            else
                field.AddContent(74, UserTask.AssignedToUserInfo.Name);
        });

        // Shows "None" when no group is set. CustomValidate accepts either this group or an
        // assigned user.
        AddStackedEditField(builder, 76, "Assigned Group", field =>
        {
            if (!readOnly)
            {
                field.OpenComponent<TelerikDropDownList<string, string>>(79);
                field.AddComponentParameter(80, "Class", "garmelin-dropdownlist");
                field.AddComponentParameter(81, "Data", StateService.Settings.AppUserGroupList);
                field.AddComponentParameter(82, "TextField", "Name");
                field.AddComponentParameter(83, "ValueField", "Id");
                field.AddComponentParameter(84, "DefaultText", "None");
                field.AddComponentParameter(85, "Width", "200px");
                field.AddComponentParameter(86, "Value", UserTask.AssignedToGroup);
                field.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { UserTask.AssignedToGroup = value; }));
                field.AddComponentParameter(88, "ValueExpression", (Expression<Func<string>>)(() => UserTask.AssignedToGroup));
                field.CloseComponent();
            }
            else
                field.AddContent(89, UserTask.AssignedToGroup);
        });

        // A member can be chosen only before the task has an Id, and readOnly merely disables that
        // selector. For a saved task it becomes a link to memberDetail/{member id}.
        AddStackedEditField(builder, 91, "Member", field =>
        {
            if (UserTask.Id.IsNullOrEmpty())
            {
                field.OpenComponent<MemberSelect>(94);
                field.AddComponentParameter(95, "Enabled", !readOnly);
                field.AddComponentParameter(96, "Member", UserTask.MemberInfo);
                field.AddComponentParameter(97, "MemberChanged", EventCallback.Factory.Create<MemberInfo>(this, value => { UserTask.MemberInfo = value; }));
                field.CloseComponent();
                return;
            }

            field.OpenElement(98, "a");
            field.AddAttribute(99, "href", "memberDetail/" + UserTask.MemberInfo.Id);
            field.AddContent(100, UserTask.MemberInfo.FullName);
            field.AddContent(101, " ");
            field.OpenComponent<TelerikButton>(102);
            field.AddComponentParameter(103, "Icon", SvgIcon.HyperlinkOpenSm);
            field.AddComponentParameter(104, "Class", "borderless-icon-button");
            field.CloseComponent();
            field.CloseElement();
        });

        // Falls back to a plain span when the task type has no statuses or the form is read-only,
        // so an empty dropdown is never shown.
        AddStackedEditField(builder, 106, "Status", field =>
        {
            var statusList = UserTask.TaskType.StatusList;
            if (statusList != null && statusList.Count > 0 && !readOnly)
            {
                field.OpenComponent<TelerikDropDownList<string, string>>(109);
                field.AddComponentParameter(110, "Class", "garmelin-dropdownlist");
                field.AddComponentParameter(111, "Data", statusList);
                field.AddComponentParameter(112, "Width", "200px");
                field.AddComponentParameter(113, "Value", UserTask.Status);
                field.AddComponentParameter(114, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { UserTask.Status = value; }));
                field.AddComponentParameter(115, "ValueExpression", (Expression<Func<string>>)(() => UserTask.Status));
                field.CloseComponent();
                return;
            }

            field.OpenElement(116, "span");
            field.AddContent(117, UserTask.Status);
            field.CloseElement();
        });

        // When read-only, the due date picker is disabled rather than replaced with text.
        AddStackedEditField(builder, 119, "Due Date", field =>
        {
            field.OpenComponent<TelerikDatePicker<DateTime>>(122);
            field.AddComponentParameter(123, "Class", "garmelin-datepicker");
            field.AddComponentParameter(124, "Enabled", !readOnly);
            field.AddComponentParameter(125, "Value", UserTask.DueDate);
            field.AddComponentParameter(126, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { UserTask.DueDate = value; }));
            field.AddComponentParameter(127, "ValueExpression", (Expression<Func<DateTime>>)(() => UserTask.DueDate));
            field.CloseComponent();
        });

        // Only task types flagged Schedulable get the scheduled time and duration row.
        if (UserTask.TaskType.Schedulable)
        {
            AddStackedEditField(builder, 128, "Scheduled Date & Time", field =>
            {
                // Format "g" is the .NET general short date and time pattern. The
                // DateTimePickerSteps child sets the minute step to 15.
                field.OpenComponent<TelerikDateTimePicker<DateTime?>>(131);
                field.AddComponentParameter(132, "Class", "garmelin-datepicker");
                field.AddComponentParameter(133, "Format", "g");
                field.AddComponentParameter(134, "Width", "165px");
                field.AddComponentParameter(135, "PopupClass", "top-aligned");
                field.AddComponentParameter(136, "Enabled", !readOnly);
                field.AddComponentParameter(137, "Value", UserTask.ScheduledDate);
                field.AddComponentParameter(138, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { UserTask.ScheduledDate = value; }));
                field.AddComponentParameter(139, "ValueExpression", (Expression<Func<DateTime?>>)(() => UserTask.ScheduledDate));
                field.AddComponentParameter(140, "ChildContent", (RenderFragment)(picker =>
                {
                    picker.OpenComponent<DateTimePickerSteps>(141);
                    picker.AddComponentParameter(142, "Minute", 15);
                    picker.AddComponentParameter(143, "Second", 60);
                    picker.CloseComponent();
                }));
                field.CloseComponent();

                field.AddMarkupContent(144, " for ");

                // Duration is limited to 0 through 24 hours. The end time shown after the arrow is
                // read from UserTask.ScheduledEndTime.
                field.OpenComponent<TelerikNumericTextBox<double>>(145);
                field.AddComponentParameter(146, "Class", "garmelin-textbox");
                field.AddComponentParameter(147, "Min", 0d);
                field.AddComponentParameter(148, "Max", 24d);
                field.AddComponentParameter(149, "Width", "50px");
                field.AddComponentParameter(150, "Value", UserTask.ScheduledDurationHours);
                field.AddComponentParameter(151, "ValueChanged", EventCallback.Factory.Create<double>(this, value => { UserTask.ScheduledDurationHours = value; }));
                field.AddComponentParameter(152, "ValueExpression", (Expression<Func<double>>)(() => UserTask.ScheduledDurationHours));
                field.CloseComponent();

                field.AddMarkupContent(153, " hour(s) ");

                field.OpenComponent<TelerikSvgIcon>(154);
                field.AddComponentParameter(155, "Icon", SvgIcon.ArrowRight);
                field.CloseComponent();

                field.AddMarkupContent(156, " ");
                field.AddContent(157, UserTask.ScheduledEndTime.ToShortTimeStringWithAmPm());
            });
        }

        // The selection is recomputed from UserTask.Watchers on each render, so watchers added by
        // OnInitializedAsync or AssignedToChanged already appear selected.
        AddStackedEditField(builder, 158, "Watchers", field =>
        {
            field.OpenComponent<TelerikMultiSelect<AppUser, string>>(161);
            field.AddComponentParameter(162, "Data", StateService.Settings.AppUserList);
            field.AddComponentParameter(163, "Class", "garmelin-multiselect");
            field.AddComponentParameter(164, "TextField", "Name");
            field.AddComponentParameter(165, "ValueField", "Id");
            field.AddComponentParameter(166, "Value", UserTask.Watchers.Select(w => w.Id).ToList());
            field.AddComponentParameter(167, "ValueExpression", (Expression<Func<List<string>>>)(() => watcherIds));
            field.AddComponentParameter(168, "ValueChanged", EventCallback.Factory.Create<List<string>>(this, SetWatchers));
            field.CloseComponent();
        });

        // Rendered only when the task has a note. The clickable span opens the nested note dialog,
        // unless note popups are suppressed or the form is read-only, in which case only the note
        // type is shown.
        AddStackedField(builder, 170, "Related Note", UserTask?.Note != null, field =>
        {
            if (!HideNotePopup && !readOnly)
            {
                field.OpenElement(174, "span");
                field.AddAttribute(175, "class", "fake-link");
                field.AddAttribute(176, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewRelatedNote(UserTask.Note.Id)));
                field.AddContent(177, UserTask.Note.NoteType);
                field.CloseElement();
                return;
            }

            field.AddContent(178, UserTask.Note.NoteType);
        });

        // Hidden while CreatedDate is still default(DateTime). The stored UTC value is shifted
        // into the user's zone and formatted as short date, then h:mm tt, then the creator's name.
        AddStackedField(builder, 180, "Created", UserTask.CreatedDate != default(DateTime), field =>
        {
            var created = TimeZoneInfo.ConvertTimeFromUtc(UserTask.CreatedDate, currentUserTimeZone);
            field.AddContent(184, $"{created.ToShortDateString()} at {created:h:mm tt} by {UserTask.Creator?.Name}");
        });

        // Passing null for visible omits the Visible parameter altogether. This row is gated by
        // the surrounding if instead.
        if (UserTask.VoidedDate.HasValue)
        {
            AddStackedField(builder, 185, "Voided", null, field =>
            {
                var voided = TimeZoneInfo.ConvertTimeFromUtc(UserTask.VoidedDate.Value, currentUserTimeZone);
                field.AddContent(188, $"{voided.ToShortDateString()} at {voided:h:mm tt} by {UserTask.UpdatedByUserName}");
            });
        }

        if (UserTask.CompletedDate.HasValue)
        {
            AddStackedField(builder, 189, "Completed", null, field =>
            {
                var completed = TimeZoneInfo.ConvertTimeFromUtc(UserTask.CompletedDate.Value, currentUserTimeZone);
                field.AddContent(192, $"{completed.ToShortDateString()} at {completed:h:mm tt} by {UserTask.CompletedByUserInfo.NameAndSpecialty()}");
            });
        }

        // Action buttons float right beneath the fields. Each MButton is also given the Tasks area
        // and Edit access level.
        builder.OpenElement(193, "div");
        builder.AddAttribute(194, "style", "float:right;padding-top:10px;");

        // Void appears only for a saved, not-yet-voided task when the user has Edit permission and
        // note popups are not suppressed. Unlike Complete and Save, it does not depend on
        // CompletedDate.
        if (!UserTask.VoidedDate.HasValue
            && UserTask.Id.IsNotNullOrEmpty()
            && StateService.HasPermission(SecureArea.Tasks, AccessLevel.Edit)
            && !HideNotePopup)
        {
            builder.OpenElement(195, "span");
            builder.AddAttribute(196, "class", "danger");
            builder.OpenComponent<MButton>(197);
            builder.AddComponentParameter(198, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, VoidTask));
            builder.AddComponentParameter(199, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(200, "Class", "danger");
            builder.AddComponentParameter(201, "Icon", SvgIcon.Cancel);
            builder.AddComponentParameter(202, "Area", (SecureArea?)SecureArea.Tasks);
            builder.AddComponentParameter(203, "Access", (AccessLevel?)AccessLevel.Edit);
            builder.AddComponentParameter(204, "ChildContent", (RenderFragment)(button => button.AddContent(205, "Void")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        // Complete and Save exist only while the task is neither completed nor voided, and both
        // are disabled during a save.
        if (!UserTask.CompletedDate.HasValue && !UserTask.VoidedDate.HasValue)
        {
            builder.OpenComponent<MButton>(206);
            builder.AddComponentParameter(207, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CompleteTask));
            builder.AddComponentParameter(208, "ButtonType", ButtonType.Button);
            builder.AddComponentParameter(209, "Icon", SvgIcon.Check);
            builder.AddComponentParameter(210, "Area", (SecureArea?)SecureArea.Tasks);
            builder.AddComponentParameter(211, "Access", (AccessLevel?)AccessLevel.Edit);
            builder.AddComponentParameter(212, "Enabled", !taskSaving);
            builder.AddComponentParameter(213, "ChildContent", (RenderFragment)(button => button.AddContent(214, "Complete")));
            builder.CloseComponent();
        }

        if (!UserTask.CompletedDate.HasValue && !UserTask.VoidedDate.HasValue)
        {
            builder.OpenComponent<MButton>(215);
            builder.AddComponentParameter(216, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveTask));
            builder.AddComponentParameter(217, "Icon", SvgIcon.Save);
            builder.AddComponentParameter(218, "Area", (SecureArea?)SecureArea.Tasks);
            builder.AddComponentParameter(219, "Access", (AccessLevel?)AccessLevel.Edit);
            builder.AddComponentParameter(220, "Enabled", !taskSaving);
            builder.AddComponentParameter(221, "ChildContent", (RenderFragment)(button => button.AddContent(222, "Save")));
            builder.CloseComponent();
        }

        builder.CloseElement();
        builder.CloseElement();

        // Right column: a card holding the comments header, its add button and the comment list.
        builder.OpenElement(224, "div");
        builder.AddAttribute(225, "class", "col-6");
        builder.OpenElement(226, "div");
        builder.AddAttribute(227, "class", "card");
        builder.OpenElement(228, "div");
        builder.AddAttribute(229, "class", "card-header");
        builder.AddMarkupContent(230, "Comments ");
        // The plus button only opens the New Comment window. The comment joins UserTask.Comments
        // on OK and goes to the server with the task on the next save.
        builder.OpenComponent<MButton>(231);
        builder.AddComponentParameter(232, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NewComment));
        builder.AddComponentParameter(233, "class", "float-end");
        builder.AddComponentParameter(234, "Icon", SvgIcon.Plus);
        builder.AddComponentParameter(235, "ButtonType", ButtonType.Button);
        builder.AddComponentParameter(236, "Area", (SecureArea?)SecureArea.Tasks);
        builder.AddComponentParameter(237, "Access", (AccessLevel?)AccessLevel.Edit);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenComponent<TelerikListView<TaskComment>>(239);
        // Comments are listed newest first by their UTC CreatedDate.
        builder.AddComponentParameter(240, "Data", UserTask.Comments.OrderByDescending(c => c.CreatedDate));
        builder.AddComponentParameter(241, "Height", "400px");
        builder.AddComponentParameter(242, "Class", "small-font");
        // Each comment shows its narrative, then a small label with the author's name and the
        // creation time converted to the user's zone.
        builder.AddComponentParameter(243, "Template", (RenderFragment<TaskComment>)(comment => item =>
        {
            var commentDate = TimeZoneInfo.ConvertTimeFromUtc(comment.CreatedDate, currentUserTimeZone);
            item.AddContent(244, comment.Narrative);
            item.OpenElement(246, "div");
            item.AddAttribute(247, "class", "small-label");
            item.AddContent(248, " - ");
            item.AddContent(249, comment.CreatedByUserInfo.Name);
            item.AddMarkupContent(250, " @ ");
            item.AddContent(251, commentDate.ToShortDateTimeString());
            item.CloseElement();
        }));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence, sequence+1 and sequence+2, so callers space their starting numbers apart. For
    /// example, 33 takes 33 to 35, and the Type field's content starts at 36.
    /// </summary>
    private static void AddStackedEditField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
    {
        builder.OpenComponent<StackedEditField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Reserves sequence through sequence+3. ChildContent always uses sequence+3 whether or not
    /// Visible was added at sequence+2, and a null visible leaves StackedField's own default in
    /// place.
    /// </summary>
    private static void AddStackedField(RenderTreeBuilder builder, int sequence, string label, bool? visible, RenderFragment content)
    {
        builder.OpenComponent<StackedField>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        if (visible.HasValue)
            builder.AddComponentParameter(sequence + 2, "Visible", visible.Value);
        builder.AddComponentParameter(sequence + 3, "ChildContent", content);
        builder.CloseComponent();
    }
    
    /// <summary>
    /// Loads the current user before the form can render. An empty TimeZone falls back to the
    /// server's local zone, while an id the system does not know makes FindSystemTimeZoneById
    /// throw.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        currentAppUser = await AuthenticationService.GetCurrentUser();
        currentUserTimeZone = !string.IsNullOrEmpty(currentAppUser.TimeZone) 
            ? TimeZoneInfo.FindSystemTimeZoneById(currentAppUser.TimeZone) 
            : TimeZoneInfo.Local;
        // Only a null Id counts as new here, whereas the Type and Member fields also treat an
        // empty Id as new.
        if (UserTask.Id == null)      // New Task - so add current user as a watcher
            UserTask.Watchers.Add((AppUserInfo)currentAppUser);
        readyToBind = true;
    }
    
    /// <summary>
    /// On a validation failure, taskSaving is reset and errors are shown without calling the API.
    /// On success, the task is put and the parent notified before the flag clears.
    /// </summary>
    private async Task SaveTask()
    {
        if (taskSaving)
            return;
        
        taskSaving = true;
        
        var validationErrors = CustomValidate();
        if (validationErrors.Count > 0)
        {
            customValidator.DisplayErrors(validationErrors);
            taskSaving = false;
            return;
        }

        // Sends the whole UserTask, so locally added comments and watcher changes travel with this
        // call.
        await ApiService.PutAsync<UserTask>(UserTask);
        await OnUserTaskSavedCallback.InvokeAsync();
        
        taskSaving = false;
    }
    
    private async Task CloseDialog()
    {
        await OnUserTaskCanceledCallback.InvokeAsync();
    }
    
    /// <summary>
    /// Validation runs before the confirmation prompt, so an invalid task shows its errors without
    /// a prompt. SaveTask validates again once the completion fields are set.
    /// </summary>
    private async Task CompleteTask()
    {
        var validationErrors = CustomValidate();
        if (validationErrors.Count > 0)
        {
            customValidator.DisplayErrors(validationErrors);
            return;
        }

        if (!await Dialogs.ConfirmAsync("Are you sure you want to complete this task?", "Complete Task"))
            return;
        
        // With no loaded user, nothing is marked complete or saved, because CompletedByUserInfo is
        // built from that user.
        if (currentAppUser != null)
        {
            UserTask.CompletedByUserInfo = new AppUserInfo(currentAppUser);
            UserTask.CompletedDate = DateTime.UtcNow;
            UserTask.Status = "Completed";
            await SaveTask();
        }
    }
    
    /// <summary>
    /// Stamps the void time in UTC, sets the status text and saves. No confirmation prompt is
    /// shown.
    /// </summary>
    private async Task VoidTask()
    {
        UserTask.VoidedDate = DateTime.UtcNow;
        UserTask.Status = "Voided";
        await SaveTask();
    }

    /// <summary>
    /// Opens the comment window with an empty text area, discarding any text left from an earlier
    /// open.
    /// </summary>
    private void NewComment()
    {
        newCommentVisible = true;
        newComment = "";
    }
    
    /// <summary>
    /// Closes the window and adds a comment only when text was entered. The comment is timestamped
    /// in UTC and attributed to the current user, but it lives only in UserTask.Comments until a
    /// save.
    /// </summary>
    private void NewCommentSave()
    {
        newCommentVisible = false;
        if (newComment.IsNotNullOrEmpty())
        {
            var newCommentObject = new TaskComment
            {
                Narrative = newComment, 
                CreatedByUserInfo = new AppUserInfo(currentAppUser),
                CreatedDate = DateTime.UtcNow
            };
           
            UserTask.Comments.Add(newCommentObject);
        }
    }

    /// <summary>
    /// Clears previously shown errors, then collects one message per failing rule, keyed by field
    /// name; an empty dictionary means the task may be saved. Assignment passes if either a user id
    /// or a group is set. Description fails only above 100 characters, so 101 characters fails and
    /// 100 passes.
    /// </summary>
    private Dictionary<string, List<string>> CustomValidate()
    {
        customValidator.ClearErrors();
      
        var errors = new Dictionary<string, List<string>>();
        
        if (UserTask.MemberInfo == null)
            errors.Add("MemberInfo", new List<string> { "Must select member." });

        if (UserTask.TaskType.Id.IsNullOrEmpty())
            errors.Add("TaskType", new List<string> { "Must select a Task Type." });
        
        if (UserTask.AssignedToUserInfo.Id.IsNullOrEmpty() && UserTask.AssignedToGroup.IsNullOrEmpty())
            errors.Add("AssignedToUser",  new List<string> { "Must assign task to a user or a group." });

        if (UserTask.Description.IsNotNullOrEmpty() && UserTask.Description.Length > 100)
            errors.Add("Description",  new List<string> { "Description is too long." });
        
        return errors;
    }

    /// <summary>
    /// The OnChange value is the selected Id boxed as object. An id with no match in settings
    /// leaves the current TaskType unchanged.
    /// </summary>
    private void TaskTypeChanged(object theUserInput)
    {
        TaskType? theTaskType = StateService.Settings.TaskTypeList
            .Where(d => d.Id == (string)theUserInput)
            .FirstOrDefault();
        
        if(theTaskType != null) 
            UserTask.TaskType = new TaskTypeInfo(theTaskType);
    }
    
    /// <summary>
    /// A known id sets the assignee and appends them to Watchers when absent: choosing u7 with
    /// watchers [u1] gives [u1, u7]. An unknown or cleared id sets an empty AppUserInfo, and
    /// earlier assignees are never removed from Watchers.
    /// </summary>
    private void AssignedToChanged(string appUserId)
    {
        AppUser? theUser = StateService.Settings?.AppUserList?.FirstOrDefault(d => d.Id == appUserId);
        if (theUser != null)
        {
            UserTask.AssignedToUserInfo = new AppUserInfo(theUser);
            
            // Make sure assigned-to user is a watcher
            if (UserTask.Watchers.All(w => w.Id != appUserId))
                UserTask.Watchers.Add(UserTask.AssignedToUserInfo);
        }
        else
            UserTask.AssignedToUserInfo = new AppUserInfo();
   
        assignedToId = appUserId;
    }
    
    /// <summary>
    /// Rebuilds Watchers from the settings user list, so the result follows that list's order and
    /// drops any id not found in it. For example, ids [b, a] against settings [a, b, c] yields [a,
    /// b].
    /// </summary>
    private void SetWatchers(List<string> newWatcherIds)
    {
        UserTask.Watchers = StateService.Settings.AppUserList
            .Where(a => newWatcherIds.Contains(a.Id))
            .Select(a => (AppUserInfo)a)
            .ToList();
      
        watcherIds = newWatcherIds;
    }
    
    /// <summary>
    /// Setting the id makes the next render open the NoteEditDialog for that note.
    /// </summary>
    private void ViewRelatedNote(string noteId)
    {
        relatedNoteId = noteId;
    }

    /// <summary>
    /// Both outcomes of the note dialog only clear relatedNoteId, which removes the nested dialog.
    /// The task itself is not reloaded.
    /// </summary>
    private void NoteCancelled()
    {
        relatedNoteId = null;
    }

    private void NoteSaved()
    {
        relatedNoteId = null;
    }
}
