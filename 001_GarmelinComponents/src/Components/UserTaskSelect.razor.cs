/*
 * Shows a member's chosen user tasks as a short summary and offers a modal window for picking them
 * from the member's task list. When Enabled, the summary items are links that open the window;
 * otherwise they are plain text. The window holds two cards: the current selection with remove
 * buttons, and the member's tasks with add buttons, where tasks already chosen are greyed. Adding
 * and removing change the parent's SelectedUserTasks collection in place. A per-task button loads
 * the full task through the API service and shows a TaskEditDialog until that dialog reports save
 * or cancel.
 */
using System.Collections.ObjectModel;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class UserTaskSelect : MComponent
    {
        /// <summary>
        /// M/d/yy prints month and day without leading zeros and a two-digit year.
        /// </summary>
        private const string DateFormat = "M/d/yy";
        private const string RowStyle = "min-height:50px; padding-bottom:5px;";
        private const string GreyedStyle = "color: lightgrey;";

        [Parameter]
        public ObservableCollection<UserTaskInfo> SelectedUserTasks { get; set; }
        [Parameter]
        public IEnumerable<UserTaskInfo> MemberUserTasks { get; set; }
        [Parameter]
        public bool Enabled { get; set; }
        [Parameter]
        public bool HideNotePopup { get; set; }
        [Parameter]
        public bool HideUserTaskPopup { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        /// <summary>
        /// Drives the window's Visible parameter and is written back through VisibleChanged, so the
        /// Close action can hide the window.
        /// </summary>
        private bool windowVisible;
        /// <summary>
        /// Holds the fully loaded task being edited. While it is non-null the edit dialog is
        /// rendered, and both dialog callbacks set it back to null to remove the dialog.
        /// </summary>
        private UserTask selectedUserTask;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // No summary is rendered until MemberUserTasks is set, but the dialog and the window
            // below are still added to the tree.
            if (MemberUserTasks != null)
            {
                // A null selection and an empty selection are treated the same.
                var hasSelection = SelectedUserTasks != null && SelectedUserTasks.Count > 0;
                if (Enabled)
                {
                    if (hasSelection)
                    {
                        // Each selected task becomes its own line whose text opens the search
                        // window.
                        foreach (var userTask in SelectedUserTasks)
                        {
                            builder.OpenElement(0, "div");
                            builder.OpenElement(1, "span");
                            builder.AddAttribute(2, "class", "fake-link");
                            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSearchWindow));
                            builder.AddContent(4, userTask.DueDate.ToString(DateFormat));
                            builder.AddContent(5, " - ");
                            builder.AddContent(6, userTask.TaskType.Name);
                            builder.CloseElement();
                            if (!HideUserTaskPopup)
                            {
                                AddOpenTaskButton(builder, 7, userTask);
                            }
                            builder.CloseElement();
                        }
                    }
                    else
                    {
                        // With nothing selected, this single link is the only way to open the
                        // window.
                        builder.OpenElement(8, "span");
                        builder.AddAttribute(9, "class", "fake-link");
                        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSearchWindow));
                        builder.AddMarkupContent(11, "Select Tasks");
                        builder.CloseElement();
                    }
                }
                else if (hasSelection)
                {
                    // In read-only mode the tasks are written one after another with no wrapping
                    // element and no link, so the window cannot be opened from here; the open-task
                    // button can still appear.
                    foreach (var userTask in SelectedUserTasks)
                    {
                        builder.AddContent(12, userTask.DueDate.ToString(DateFormat));
                        builder.AddMarkupContent(13, " - ");
                        builder.AddContent(14, userTask.TaskType.Name);
                        if (!HideUserTaskPopup)
                        {
                            AddOpenTaskButton(builder, 15, userTask);
                        }
                    }
                }
                else
                {
                    builder.AddMarkupContent(16, " None\n");
                }
            }

            if (selectedUserTask != null)
            {
                builder.OpenComponent<TaskEditDialog>(17);
                builder.AddAttribute(18, "UserTask", selectedUserTask);
                builder.AddAttribute(19, "HideNotePopup", HideNotePopup);
                // Both outcomes clear the field, which removes the dialog on the next render.
                builder.AddAttribute(20, "OnUserTaskSavedCallback", EventCallback.Factory.Create(this, () => { selectedUserTask = null; }));
                builder.AddAttribute(21, "OnUserTaskCanceledCallback", EventCallback.Factory.Create(this, () => { selectedUserTask = null; }));
                builder.CloseComponent();
            }

            // The window is always part of the tree, and only its Visible value decides whether it
            // shows.
            builder.OpenComponent<TelerikWindow>(22);
            builder.AddAttribute(23, "Modal", true);
            builder.AddAttribute(24, "Width", "95%");
            builder.AddAttribute(25, "Height", "95%");
            builder.AddAttribute(26, "Visible", windowVisible);
            builder.AddAttribute(27, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { windowVisible = value; }));
            builder.AddAttribute(28, "WindowTitle", (RenderFragment)(title => title.AddMarkupContent(0, "Select Completed Tasks")));
            builder.AddAttribute(29, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(30, "WindowContent", (RenderFragment)(content =>
            {
                content.OpenComponent<StackedField>(0);
                content.AddAttribute(1, "ChildContent", (RenderFragment)BuildTaskLists);
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// The region lets the button use its own sequence numbers 0 to 3, so callers pass a single
        /// number. The lambda captures userTask, so each button opens its own task.
        /// </summary>
        private void AddOpenTaskButton(RenderTreeBuilder builder, int sequence, UserTaskInfo userTask)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikButton>(0);
            builder.AddAttribute(1, "Icon", SvgIcon.HyperlinkOpenSm);
            // OpenUserTask loads by id. Because the callback is created with this as receiver, the
            // component re-renders after the await, and that render shows the dialog.
            builder.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenUserTask(userTask.Id)));
            builder.AddAttribute(3, "Class", "borderless-icon-button");
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void BuildTaskLists(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            // The left card lists the current selection and the right card lists the member's
            // tasks, each with a matching header row.
            AddTaskCard(builder, 2, "Completed Tasks",
                "<div class=\"row\"><div class=\"col\"><strong>Task</strong></div>" +
                "<div class=\"col\"><strong>Assigned To</strong></div>" +
                "<div class=\"col-2\"><strong>Due Date</strong></div>" +
                "<div class=\"col-2\"></div></div>",
                BuildSelectedRows);
            AddTaskCard(builder, 3, "My Current Tasks",
                "<div class=\"row\"><div class=\"col-1\"></div>" +
                "<div class=\"col\"><strong>Task</strong></div>" +
                "<div class=\"col\"><strong>Assigned To</strong></div>" +
                "<div class=\"col-2\"><strong>Due Date</strong></div></div>",
                BuildMemberRows);
            builder.CloseElement();
        }

        /// <summary>
        /// The title and headerRow are inserted as raw markup, while rows is rendered as a fragment
        /// inside the card body. The region keeps the card's inner sequence numbers separate from
        /// the caller's.
        /// </summary>
        private static void AddTaskCard(RenderTreeBuilder builder, int sequence, string title, string headerRow, RenderFragment rows)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card shadow");
            builder.AddMarkupContent(4, "<div class=\"card-header\">" + title + "</div>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-body");
            builder.AddMarkupContent(7, headerRow);
            builder.AddContent(8, rows);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Iterates SelectedUserTasks directly, so the collection must be non-null whenever the
        /// window content is rendered.
        /// </summary>
        private void BuildSelectedRows(RenderTreeBuilder builder)
        {
            foreach (var userTask in SelectedUserTasks)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                builder.AddAttribute(2, "style", RowStyle);
                AddCell(builder, 3, "col", userTask.TaskType.Name);
                AddCell(builder, 4, "col", userTask.AssignedTo.Name);
                AddCell(builder, 5, "col-2", userTask.DueDate.ToString(DateFormat));
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "col-2");
                builder.OpenComponent<MButton>(8);
                builder.AddAttribute(9, "Icon", SvgIcon.X);
                // A C# foreach gives each iteration a fresh variable, so each X button removes its
                // own row's task.
                builder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveUserTask(userTask)));
                // When the component is disabled, the button is hidden through its parameter
                // instead of being left out, so the row layout stays the same.
                builder.AddAttribute(11, "Hidden", !Enabled);
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
        }

        /// <summary>
        /// Iterates MemberUserTasks and checks each task against SelectedUserTasks, so both
        /// collections must be non-null here.
        /// </summary>
        private void BuildMemberRows(RenderTreeBuilder builder)
        {
            foreach (var userTask in MemberUserTasks)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "row");
                builder.AddAttribute(2, "style", RowStyle);
                // Matching uses Id, not object reference. If the selection holds a task with the
                // same Id as this member task, this row shows greyed, with an empty first column
                // and no add button.
                if (!SelectedUserTasks.Any(i => i.Id == userTask.Id))
                {
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "col-1");
                    builder.OpenComponent<MButton>(5);
                    builder.AddAttribute(6, "Icon", SvgIcon.ArrowLeft);
                    builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectUserTask(userTask)));
                    builder.AddAttribute(8, "Hidden", !Enabled);
                    builder.CloseComponent();
                    builder.CloseElement();
                    AddCell(builder, 9, "col", userTask.TaskType.Name);
                    AddCell(builder, 10, "col", userTask.AssignedTo.Name);
                    AddCell(builder, 11, "col-2", userTask.DueDate.ToString(DateFormat));
                }
                else
                {
                    // The empty col-1 keeps the greyed row's columns lined up with rows that have
                    // the add button.
                    builder.AddMarkupContent(12, "<div class=\"col-1\"></div>");
                    AddCell(builder, 13, "col", userTask.TaskType.Name, GreyedStyle);
                    AddCell(builder, 14, "col", userTask.AssignedTo.Name, GreyedStyle);
                    AddCell(builder, 15, "col-2", userTask.DueDate.ToString(DateFormat), GreyedStyle);
                }
                builder.CloseElement();
            }
        }

        /// <summary>
        /// The region gives each cell its own sequence-number scope, so callers use one number per
        /// cell. The style attribute is only added when a style is given, so normal cells carry
        /// none.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, int sequence, string cssClass, string text, string style = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            if (style != null)
            {
                builder.AddAttribute(2, "style", style);
            }
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Does nothing until MemberUserTasks is set, which matches the summary links that only
        /// render once it is set.
        /// </summary>
        private void OpenSearchWindow()
        {
            if (MemberUserTasks != null)
            {
                windowVisible = true;
            }
        }

        /// <summary>
        /// Changes the parent-owned collection directly instead of raising a callback.
        /// StateHasChanged re-renders this component so the task moves between the two cards.
        /// </summary>
        private void SelectUserTask(UserTaskInfo userTask)
        {
            SelectedUserTasks.Add(userTask);
            StateHasChanged();
        }

        private void RemoveUserTask(UserTaskInfo userTask)
        {
            // The argument is the element taken from SelectedUserTasks itself, so that same item
            // is removed.
            SelectedUserTasks.Remove(userTask);
            StateHasChanged();
        }

        /// <summary>
        /// Storing the loaded task makes the next render include TaskEditDialog for it.
        /// </summary>
        private async Task OpenUserTask(string id)
        {
            selectedUserTask = await ApiService.GetAsync<UserTask>(id);
        }
    }
}
