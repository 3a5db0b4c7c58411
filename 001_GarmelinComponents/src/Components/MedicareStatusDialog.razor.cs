/*
 * Renders a clickable summary of an enrollment's Medicare data records and, when it is clicked, a
 * modal window for viewing and changing those records. OpenDialog prepares the window. If there
 * are no records, it runs Validate and creates a pending enrollment draft. It also loads the
 * disenrollment reasons and then shows the window. The window body is chosen from the shared draft
 * fields newRecord and disenrollRecord: a new-record form, a disenroll form, or a grid of the
 * existing records. Grid commands store their row in selectedRecord and open a confirmation dialog
 * before Enroll or SubmitRpc change that row's status. Every change is written in place into
 * Enrollment.MedicareDataRecords. Save then closes the window and raises ChangeConfirmed, while
 * CloseDialog raises ChangeCanceled.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Services;
using Telerik.Blazor.Components;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using System.Linq;
using System.Linq.Expressions;
using Telerik.SvgIcons;
using Telerik.Blazor;
using System.Threading.Tasks;
using Garmelin.Models.ViewModels;

namespace Garmelin.Components
{
    /// <summary>
    /// Builds its render tree by hand in BuildRenderTree instead of from markup. Each call site
    /// passes a fixed sequence number so the renderer can match frames between renders, so keep
    /// those numbers stable when editing.
    /// </summary>
    public class MedicareStatusDialog : ComponentBase
    {
        /// <summary>
        /// Filled only by Validate and shown through the Alert component. While it holds any entry,
        /// the Save window action is hidden, and AddNewRecord, Enroll and SubmitRpc return without
        /// changing anything. Validate, CloseDialog and Save all clear it.
        /// </summary>
        private List<string> validationMessages = new List<string>();

        /// <summary>
        /// Validate reads Addresses, Gender, BirthDate and the other demographic fields directly,
        /// so this must be supplied whenever Validate can run.
        /// </summary>
        [CascadingParameter]
        public Models.Member Member { get; set; }

        /// <summary>
        /// Its MedicareDataRecords list is read without a null check while rendering. AddNewRecord,
        /// AddDisenrollRecord, Enroll, SubmitRpc and UpdateHandler all change it in place.
        /// </summary>
        [Parameter]
        public Models.Enrollment Enrollment { get; set; }

        [Parameter]
        public EventCallback<Models.Enrollment> EnrollmentChanged { get; set; }

        /// <summary>
        /// Raised by CloseDialog. Grid edits already written into the records list stay there when
        /// it fires.
        /// </summary>
        [Parameter]
        public EventCallback ChangeCanceled { get; set; }

        /// <summary>
        /// Raised by Save, which every confirmed change runs through, so the parent receives the
        /// already-updated Enrollment.
        /// </summary>
        [Parameter]
        public EventCallback ChangeConfirmed { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        [Inject]
        private IStateService StateService { get; set; }

        /// <summary>
        /// Draft enrollment record. While it is non-null, the window shows the new-record form and
        /// the title gets a suffix. OpenDialog creates it only when the record list is empty, and
        /// Save or CloseDialog reset it to null.
        /// </summary>
        private MedicareDataRecord newRecord;

        /// <summary>
        /// Draft disenrollment record, created by the DisEnroll grid command. While it is non-null
        /// and newRecord is null, the window shows the disenroll form. It is cleared only by the
        /// form's Cancel button and by AddDisenrollRecord after saving.
        /// </summary>
        private MedicareDataRecord disenrollRecord;

        /// <summary>
        /// Loaded in OpenDialog and sorted by Name. The dropdown uses Name as both its text and its
        /// value, so the reason stored on a record is that Name string.
        /// </summary>
        private List<DisenrollmentReason> disenrollmentReasons = new List<DisenrollmentReason>();

        /// <summary>
        /// Captured by AddComponentReferenceCapture in RenderRecordGrid. It stays null until the
        /// grid has rendered at least once. UpdateHandler reads its state to find the row being
        /// edited.
        /// </summary>
        private TelerikGrid<MedicareDataRecord> medicareDataGrid;

        /// <summary>
        /// Bound two-way to the TelerikWindow. OpenDialog sets it to true, and Save and CloseDialog
        /// set it back to false.
        /// </summary>
        private bool Visible;

        /// <summary>
        /// Recomputed in OpenDialog only when the list holds exactly one record. It is true when
        /// that record's status is Accepted, and it gates the DisEnroll grid command.
        /// </summary>
        private bool enrolled;

        /// <summary>
        /// One day before the draft's enrollment date, used as the signature picker's upper bound
        /// so a signature must come before the effective date. For example, an effective date on
        /// the first of a month allows, at the latest, the last day of the previous month.
        /// </summary>
        private DateTime maxSignatureDate;

        /// <summary>
        /// These two flags drive the two confirmation dialogs. selectedRecord carries the grid row
        /// from the command click to the Yes handler.
        /// </summary>
        private bool isEnrollDialogVisible = false;
        private bool isRpcSubmittedDialogVisible = false;
        private MedicareDataRecord selectedRecord;

        /// <summary>
        /// Renders the summary link first, then the modal window, then the RPC-submitted and Accept
        /// confirmation dialogs. Clicking anywhere in the summary div runs OpenDialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "link");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDialog));
            if (!Enrollment.MedicareDataRecords.Any())
            {
                builder.AddMarkupContent(3, "<span>None</span>");
            }
            else
            {
                // A disenrollment record takes precedence in the summary. Its date and status
                // display name are shown even when enrollment records also exist.
                var disenrolledRecord = Enrollment.MedicareDataRecords.FirstOrDefault(dr => dr.TransactionType == MedicareDataRecordTransactionType.ModelPlanDisenrollment);
                if (disenrolledRecord != null)
                {
                    builder.OpenElement(4, "span");
                    builder.AddContent(5, "Disenrolled: ");
                    builder.AddContent(6, disenrolledRecord.DisenrollmentDate.ToShortDateString());
                    builder.AddContent(7, "  (");
                    builder.AddContent(8, disenrolledRecord.Status.GetDisplayName(false));
                    builder.AddContent(9, ")");
                    builder.CloseElement();
                }
                else
                {
                    // Without a disenrollment record, the summary shows the first
                    // ModelPlanEnrollment record's status and date. It only does so once the
                    // enrollment has an ActiveDate; until then it shows a prompt to set one.
                    var enrollmentRecord = Enrollment.MedicareDataRecords.FirstOrDefault(dr => dr.TransactionType == MedicareDataRecordTransactionType.ModelPlanEnrollment);
                    string statusText = Enrollment.ActiveDate.HasValue
                        ? enrollmentRecord.Status.GetDisplayName(false) + " (" + enrollmentRecord.EnrollmentDate.ToShortDateString() + ")"
                        : "Please set an Active status date.";
                    builder.OpenElement(10, "span");
                    builder.AddContent(11, statusText);
                    builder.CloseElement();
                }
            }
            builder.CloseElement();

            // The window is modal, centered and fixed in place. VisibleChanged writes back into
            // Visible so the flag stays correct when the window closes itself.
            builder.OpenComponent<TelerikWindow>(13);
            builder.AddAttribute(14, "Width", "900px");
            builder.AddAttribute(15, "Centered", true);
            builder.AddAttribute(16, "Draggable", false);
            builder.AddAttribute(17, "Modal", true);
            builder.AddAttribute(18, "Visible", Visible);
            builder.AddAttribute(19, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { Visible = value; }));
            builder.AddAttribute(20, "WindowTitle", (RenderFragment)(title =>
            {
                title.AddContent(21, "CMS Status ");
                if (newRecord != null)
                {
                    title.AddMarkupContent(22, "<span> - New PACE Enrollment</span>");
                }
            }));
            builder.AddAttribute(23, "WindowActions", (RenderFragment)(actions =>
            {
                // Save appears only with write permission and is hidden while any validation
                // message exists. Close is always offered.
                if (StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Write))
                {
                    actions.OpenComponent<WindowAction>(24);
                    actions.AddAttribute(25, "Icon", SvgIcon.Save);
                    actions.AddAttribute(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
                    actions.AddAttribute(27, "Title", "Save");
                    actions.AddAttribute(28, "Hidden", validationMessages.Count > 0);
                    actions.CloseComponent();
                }
                actions.OpenComponent<WindowAction>(29);
                actions.AddAttribute(30, "Name", "Close");
                actions.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialog));
                actions.CloseComponent();
            }));
            builder.AddAttribute(32, "WindowContent", (RenderFragment)(content =>
            {
                // The Alert is always rendered, so validation messages stay visible above
                // whichever body is chosen below.
                content.OpenComponent<Alert>(33);
                content.AddAttribute(34, "ValidationMessages", validationMessages);
                content.CloseComponent();

                // newRecord wins over disenrollRecord, and each form also needs read permission.
                // Without read permission, even a pending draft falls through to the grid.
                if (newRecord != null && StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Read))
                {
                    RenderNewRecordForm(content);
                }
                else if (disenrollRecord != null && StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Read))
                {
                    RenderDisenrollForm(content);
                }
                else
                {
                    RenderRecordGrid(content);
                }
            }));
            builder.CloseComponent();

            // Confirmation for the Submitted (RPC) command. Yes runs SubmitRpc on selectedRecord;
            // No clears selectedRecord.
            builder.OpenComponent<TelerikDialog>(199);
            builder.AddAttribute(200, "Visible", isRpcSubmittedDialogVisible);
            builder.AddAttribute(201, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { isRpcSubmittedDialogVisible = value; }));
            builder.AddAttribute(202, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.AddMarkupContent(203, "<p>Are you sure you want to change the status to RPC Submitted?</p>");
            }));
            builder.AddAttribute(204, "DialogButtons", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<TelerikButton>(205);
                buttons.AddAttribute(206, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmitRpcDialogYes));
                buttons.AddAttribute(207, "ChildContent", (RenderFragment)(text => text.AddContent(208, "Yes")));
                buttons.CloseComponent();
                buttons.OpenComponent<TelerikButton>(210);
                buttons.AddAttribute(211, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnSubmitRpcDialogNo));
                buttons.AddAttribute(212, "ChildContent", (RenderFragment)(text => text.AddContent(213, "No")));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();

            // Confirmation for the Accept command. Yes runs Enroll on selectedRecord, which marks
            // it Accepted and saves.
            builder.OpenComponent<TelerikDialog>(215);
            builder.AddAttribute(216, "Visible", isEnrollDialogVisible);
            builder.AddAttribute(217, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { isEnrollDialogVisible = value; }));
            builder.AddAttribute(218, "DialogContent", (RenderFragment)(dialogContent =>
            {
                dialogContent.AddMarkupContent(219, "<p>Are you sure you want to change the status to Accepted?</p>");
            }));
            builder.AddAttribute(220, "DialogButtons", (RenderFragment)(buttons =>
            {
                buttons.OpenComponent<TelerikButton>(221);
                buttons.AddAttribute(222, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnrollDialogYes));
                buttons.AddAttribute(223, "ChildContent", (RenderFragment)(text => text.AddContent(224, "Yes")));
                buttons.CloseComponent();
                buttons.OpenComponent<TelerikButton>(226);
                buttons.AddAttribute(227, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnEnrollDialogNo));
                buttons.AddAttribute(228, "ChildContent", (RenderFragment)(text => text.AddContent(229, "No")));
                buttons.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Called only while newRecord is non-null. It edits the draft's effective date, signature
        /// date, creditable coverage and uncovered-month count, and Submit hands the draft to
        /// AddNewRecord.
        /// </summary>
        private void RenderNewRecordForm(RenderTreeBuilder content)
        {
            content.OpenElement(35, "div");

            content.OpenComponent<StackedField>(36);
            content.AddAttribute(37, "Label", "Effective Date");
            content.AddAttribute(38, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikDatePicker<DateTime>>(39);
                field.AddAttribute(40, "Class", "garmelin-datepicker");
                // With no enrollment date on the draft, the picker shows the first day of the
                // current month. BottomView Year with the "MMM yy" format lets the user pick a
                // month rather than a day.
                field.AddAttribute(41, "Value", newRecord.EnrollmentDate ?? DateTime.Today.FirstDayOfMonth());
                field.AddAttribute(42, "BottomView", CalendarView.Year);
                field.AddAttribute(43, "Format", "MMM yy");
                // Changes go through OnEnrollmentDateChanged instead of a plain assignment,
                // because that method also moves the signature bound, clears the signature and
                // revalidates.
                field.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, inputDate => OnEnrollmentDateChanged(inputDate, newRecord)));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<StackedField>(46);
            content.AddAttribute(47, "Label", "Signature Date");
            content.AddAttribute(48, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikDatePicker<DateTime?>>(49);
                field.AddAttribute(50, "Class", "garmelin-datepicker");
                field.AddAttribute(51, "Format", "MM/dd/yyyy");
                // Bound to maxSignatureDate, which OpenDialog and OnEnrollmentDateChanged keep one
                // day before the effective date.
                field.AddAttribute(52, "Max", maxSignatureDate);
                field.AddAttribute(53, "Value", newRecord.SignatureDate);
                field.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { newRecord.SignatureDate = value; }));
                field.AddAttribute(55, "ValueExpression", (Expression<Func<DateTime?>>)(() => newRecord.SignatureDate));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<StackedField>(57);
            content.AddAttribute(58, "Label", "Creditable Coverage");
            content.AddAttribute(59, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikCheckBox<bool>>(60);
                field.AddAttribute(61, "Value", newRecord.CreditableCoverage);
                field.AddAttribute(62, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => { newRecord.CreditableCoverage = value; }));
                field.AddAttribute(63, "ValueExpression", (Expression<Func<bool>>)(() => newRecord.CreditableCoverage));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<StackedField>(65);
            content.AddAttribute(66, "Label", "Cumulative Number of Uncovered Months");
            content.AddAttribute(67, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikNumericTextBox<int>>(68);
                field.AddAttribute(69, "Class", "garmelin-textbox");
                field.AddAttribute(70, "Width", "50px");
                field.AddAttribute(71, "Value", newRecord.CumulativeNumberofUncoveredMonths);
                field.AddAttribute(72, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { newRecord.CumulativeNumberofUncoveredMonths = value; }));
                field.AddAttribute(73, "ValueExpression", (Expression<Func<int>>)(() => newRecord.CumulativeNumberofUncoveredMonths));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.CloseElement();

            // Submit does nothing while validation messages exist, because AddNewRecord checks
            // them first.
            content.OpenComponent<TelerikButton>(75);
            content.AddAttribute(76, "Class", "float-end");
            content.AddAttribute(77, "Icon", SvgIcon.Plus);
            content.AddAttribute(78, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddNewRecord));
            content.AddAttribute(79, "ChildContent", (RenderFragment)(text => text.AddContent(80, "Submit")));
            content.CloseComponent();
        }

        /// <summary>
        /// Called only while disenrollRecord is non-null. The DisEnroll button calls
        /// AddDisenrollRecord, which saves only when both a date and a reason are set, and Cancel
        /// drops the draft so the window returns to the grid.
        /// </summary>
        private void RenderDisenrollForm(RenderTreeBuilder content)
        {
            content.OpenElement(81, "div");

            content.OpenComponent<StackedField>(82);
            content.AddAttribute(83, "Label", "Disenrollment Date");
            content.AddAttribute(84, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikDatePicker<DateTime?>>(85);
                field.AddAttribute(86, "Class", "garmelin-datepicker");
                field.AddAttribute(87, "Format", "MM/dd/yyyy");
                field.AddAttribute(88, "Value", disenrollRecord.DisenrollmentDate);
                field.AddAttribute(89, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { disenrollRecord.DisenrollmentDate = value; }));
                field.AddAttribute(90, "ValueExpression", (Expression<Func<DateTime?>>)(() => disenrollRecord.DisenrollmentDate));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<StackedField>(92);
            content.AddAttribute(93, "Label", "Disenrollment Reason");
            content.AddAttribute(94, "ChildContent", (RenderFragment)(field =>
            {
                field.OpenComponent<TelerikDropDownList<DisenrollmentReason, string>>(95);
                field.AddAttribute(96, "Class", "garmelin-dropdownlist");
                // The reasons list was fetched when the dialog opened. If the API returned
                // nothing, it is empty and no reason can be chosen.
                field.AddAttribute(97, "Data", disenrollmentReasons);
                field.AddAttribute(98, "TextField", "Name");
                field.AddAttribute(99, "ValueField", "Name");
                field.AddAttribute(100, "Width", "350px");
                field.AddAttribute(101, "Value", disenrollRecord.DisenrollmentReason);
                field.AddAttribute(102, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { disenrollRecord.DisenrollmentReason = value; }));
                field.AddAttribute(103, "ValueExpression", (Expression<Func<string>>)(() => disenrollRecord.DisenrollmentReason));
                field.CloseComponent();
            }));
            content.CloseComponent();

            content.OpenComponent<StackedField>(105);
            content.AddAttribute(106, "Label", "");
            content.CloseComponent();

            content.CloseElement();

            content.OpenComponent<TelerikButton>(108);
            content.AddAttribute(109, "Class", "float-end");
            content.AddAttribute(110, "Icon", SvgIcon.Stop);
            content.AddAttribute(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddDisenrollRecord));
            content.AddAttribute(112, "ChildContent", (RenderFragment)(text => text.AddContent(113, "DisEnroll")));
            content.CloseComponent();

            content.OpenComponent<TelerikButton>(115);
            content.AddAttribute(116, "Class", "float-end");
            content.AddAttribute(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { disenrollRecord = null; }));
            content.AddAttribute(118, "ChildContent", (RenderFragment)(text => text.AddContent(119, "Cancel")));
            content.CloseComponent();
        }

        /// <summary>
        /// Grid over the live records list with in-cell editing. Only the Submitted and Notes
        /// columns accept edits, and UpdateHandler writes those edits back into the list.
        /// </summary>
        private void RenderRecordGrid(RenderTreeBuilder content)
        {
            content.OpenComponent<TelerikGrid<MedicareDataRecord>>(120);
            content.AddAttribute(121, "Size", "ThemeConstants.Grid.Size.Small");
            content.AddAttribute(122, "Data", Enrollment.MedicareDataRecords);
            content.AddAttribute(123, "EditMode", GridEditMode.Incell);
            content.AddAttribute(124, "OnUpdate", EventCallback.Factory.Create<GridCommandEventArgs>(this, UpdateHandler));
            content.AddAttribute(125, "Navigable", true);
            content.AddAttribute(126, "Class", "no-scroll");
            content.AddAttribute(127, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(128);
                columns.AddAttribute(129, "Field", "TransactionType");
                columns.AddAttribute(130, "Title", "Type");
                columns.AddAttribute(131, "Editable", false);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(133);
                columns.AddAttribute(134, "Title", "Effective");
                columns.AddAttribute(135, "Width", "100px");
                columns.AddAttribute(136, "DisplayFormat", "{0:MM/dd/yyyy}");
                columns.AddAttribute(137, "Editable", false);
                // This template ignores its row. Every row shows the date of the first
                // ModelPlanEnrollment record, or an empty cell when that record or its date is
                // missing.
                columns.AddAttribute(138, "Template", (RenderFragment<object>)(context => template =>
                {
                    var enrollmentRecord = Enrollment.MedicareDataRecords.FirstOrDefault(dr => dr.TransactionType == MedicareDataRecordTransactionType.ModelPlanEnrollment);
                    string effectiveDate = enrollmentRecord == null || !enrollmentRecord.EnrollmentDate.HasValue
                        ? string.Empty
                        : enrollmentRecord.EnrollmentDate.Value.ToString("MM/dd/yyyy");
                    template.OpenElement(139, "span");
                    template.AddContent(140, effectiveDate);
                    template.CloseElement();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(142);
                columns.AddAttribute(143, "Field", "DisenrollmentDate");
                columns.AddAttribute(144, "Title", "Disenrolled");
                columns.AddAttribute(145, "Width", "100px");
                columns.AddAttribute(146, "DisplayFormat", "{0:MM/dd/yyyy}");
                columns.AddAttribute(147, "Editable", false);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(149);
                columns.AddAttribute(150, "Field", "SubmittedDate");
                columns.AddAttribute(151, "Title", "Submitted");
                columns.AddAttribute(152, "Width", "140px");
                columns.AddAttribute(153, "DisplayFormat", "{0:MM/dd/yyyy}");
                // Only rows whose status is RpcRequired or RpcSubmitted get a date picker.
                // Entering edit on such a row without a submitted date fills in today, so
                // committing the cell records a date. Other statuses show the date as plain text.
                columns.AddAttribute(154, "EditorTemplate", (RenderFragment<object>)(context => editor =>
                {
                    var selectedStatus = (MedicareDataRecord)context;
                    string submittedDate = selectedStatus.SubmittedDate.HasValue ? selectedStatus.SubmittedDate.Value.ToString("MM/dd/yyyy") : string.Empty;
                    if (selectedStatus.Status == MedicareDataRecordStatus.RpcRequired || selectedStatus.Status == MedicareDataRecordStatus.RpcSubmitted)
                    {
                        if (!selectedStatus.SubmittedDate.HasValue)
                        {
                            selectedStatus.SubmittedDate = DateTime.Today;
                        }
                        editor.OpenComponent<TelerikDatePicker<DateTime?>>(155);
                        editor.AddAttribute(156, "Class", "garmelin-datepicker");
                        editor.AddAttribute(157, "Value", selectedStatus.SubmittedDate);
                        editor.AddAttribute(158, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => { selectedStatus.SubmittedDate = value; }));
                        editor.AddAttribute(159, "ValueExpression", (Expression<Func<DateTime?>>)(() => selectedStatus.SubmittedDate));
                        editor.CloseComponent();
                    }
                    else
                    {
                        editor.OpenElement(160, "span");
                        editor.AddContent(161, submittedDate);
                        editor.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(163);
                columns.AddAttribute(164, "Field", "Status");
                columns.AddAttribute(165, "Title", "Status");
                columns.AddAttribute(166, "Editable", false);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(168);
                columns.AddAttribute(169, "Field", "Notes");
                columns.AddAttribute(170, "Title", "Notes");
                columns.AddAttribute(171, "Editable", true);
                columns.CloseComponent();

                columns.OpenComponent<GridCommandColumn>(173);
                columns.AddAttribute(174, "Width", "150px");
                columns.AddAttribute(175, "ChildContent", (RenderFragment<object>)(context => commands =>
                {
                    // DisEnroll needs write permission, and enrolled must be true, which
                    // OpenDialog sets only for a single Accepted record.
                    if (StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Write) && enrolled)
                    {
                        commands.OpenComponent<GridCommandButton>(176);
                        commands.AddAttribute(177, "Command", "DisEnroll");
                        commands.AddAttribute(178, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, DisEnroll));
                        commands.AddAttribute(179, "Icon", SvgIcon.Stop);
                        commands.AddAttribute(180, "Title", "DisEnroll");
                        commands.AddAttribute(181, "ChildContent", (RenderFragment)(text => text.AddContent(182, "DisEnroll")));
                        commands.CloseComponent();
                    }

                    var record = (MedicareDataRecord)context;
                    // Accept needs admin permission, and PendingEnrollment must approve the row.
                    // The click opens the confirmation dialog rather than changing the status
                    // directly.
                    if (StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Admin) && PendingEnrollment(record))
                    {
                        commands.OpenComponent<GridCommandButton>(183);
                        commands.AddAttribute(184, "Command", "ManualEnrollment");
                        // The lambda captures this row's record, so the confirmation acts on the
                        // row that was clicked.
                        commands.AddAttribute(185, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, () => OnEnrollClick(record)));
                        commands.AddAttribute(186, "Icon", SvgIcon.Check);
                        commands.AddAttribute(187, "Title", "Accept");
                        commands.AddAttribute(188, "ChildContent", (RenderFragment)(text => text.AddContent(189, "Accept")));
                        commands.CloseComponent();
                    }

                    // Submitted (RPC) needs admin permission and is offered only on rows whose
                    // status is exactly RpcRequired.
                    if (StateService.HasPermission(SecureArea.CmsStatus, AccessLevel.Admin) && record.Status == MedicareDataRecordStatus.RpcRequired)
                    {
                        commands.OpenComponent<GridCommandButton>(190);
                        commands.AddAttribute(191, "Command", "SubmitRpc");
                        commands.AddAttribute(192, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, () => OnSubmitRpcClick(record)));
                        commands.AddAttribute(193, "Icon", SvgIcon.Check);
                        commands.AddAttribute(194, "Title", "SubmittedRpc");
                        commands.AddAttribute(195, "ChildContent", (RenderFragment)(text => text.AddContent(196, "Submitted (RPC)")));
                        commands.CloseComponent();
                    }
                }));
                columns.CloseComponent();
            }));
            // Keeps the grid instance so UpdateHandler can call GetState on it.
            content.AddComponentReferenceCapture(197, grid => medicareDataGrid = (TelerikGrid<MedicareDataRecord>)grid);
            content.CloseComponent();
        }

        /// <summary>
        /// Returns true only for a ModelPlanEnrollment record whose status is Pending or
        /// RpcSubmitted, and only when the enrollment has an ActiveDate. An RpcRequired record
        /// returns false, so it has to be marked submitted before Accept appears for it.
        /// </summary>
        private bool PendingEnrollment(Models.MedicareDataRecord record)
        {
            if (record.Status == MedicareDataRecordStatus.Pending || record.Status == MedicareDataRecordStatus.RpcSubmitted)
            {
                if (record.TransactionType == MedicareDataRecordTransactionType.ModelPlanEnrollment)
                {
                    return Enrollment.ActiveDate.HasValue;
                }
            }

            return false;
        }

        /// <summary>
        /// Sets the new effective date on the draft and moves the signature bound to the day
        /// before. It clears any signature, since the old one could now be past that bound. It then
        /// reruns Validate, because the Medicare check depends on the draft's date.
        /// </summary>
        private void OnEnrollmentDateChanged(DateTime newDate, MedicareDataRecord record)
        {
            record.EnrollmentDate = newDate;
            maxSignatureDate = newDate.AddDays(-1);
            newRecord.SignatureDate = null;

            this.Validate();
        }

        /// <summary>
        /// Runs on each click of the summary. The draft and the validation run happen only when the
        /// record list is empty; otherwise the grid is shown with whatever messages are left over.
        /// </summary>
        private async Task OpenDialog()
        {
            if (Enrollment.MedicareDataRecords.Count == 0)
            {
                // Validate runs before newRecord exists, so its Medicare check falls back to
                // ActiveDate or the first of the current month. That is the same date the draft
                // receives on the next line, so the result still matches the draft.
                this.Validate();
                newRecord = new MedicareDataRecord { TransactionType = MedicareDataRecordTransactionType.ModelPlanEnrollment, EnrollmentDate = Enrollment.ActiveDate.HasValue ? Enrollment.ActiveDate.Value : DateTime.Today.FirstDayOfMonth(), SignatureDate = null, Status = MedicareDataRecordStatus.Pending };
                maxSignatureDate = newRecord.EnrollmentDate.Value.AddDays(-1);
            }

            if (Enrollment.MedicareDataRecords.Count == 1)
            {
                enrolled = Enrollment.MedicareDataRecords.FirstOrDefault().Status == MedicareDataRecordStatus.Accepted;
            }

            // The reasons are fetched again on every open. A null result becomes an empty list so
            // the dropdown never gets null data.
            var disenrollmentReasons = await ApiService.GetListAsync<Member, DisenrollmentReason>(null, "DisenrollmentReasonlist");

            this.disenrollmentReasons = disenrollmentReasons?.OrderBy(t => t.Name).ToList() ?? new List<DisenrollmentReason>();

            // Visible is set only after the awaited load, so the window opens with the reasons
            // already in place.
            Visible = true;
        }

        /// <summary>
        /// Rebuilds the message list from scratch on each call. The Medicare date is taken from the
        /// draft's enrollment date, then ActiveDate, then the first of the current month. With no
        /// draft and no ActiveDate, the member needs Medicare coverage that is effective as of this
        /// month's first day.
        /// </summary>
        private void Validate()
        {
            validationMessages.Clear();

            if (Member.Addresses.Count(a => a.Type.GetValueOrDefault() == Models.Address.AddressType.Home) == 0)
                validationMessages.Add("Member does not have a Home Address");

            if (!Member.HasMedicare(newRecord?.EnrollmentDate ?? Enrollment.ActiveDate ?? DateTime.Today.FirstDayOfMonth()))
                validationMessages.Add("Medicare is required, member must have a Medicare Part A or B Effective Date that is prior to the Effective Date");

            // A missing Medicare object, a missing Member, or an empty MBI all produce this
            // message.
            if (Member?.Medicare?.MedicareId.IsNullOrEmpty() ?? true)
                validationMessages.Add("MBI is required, please enter a value for MBI");

            if (!Member.Gender.HasValue)
                validationMessages.Add("Member does not have a Gender set");

            if (!Member.BirthDate.HasValue)
                validationMessages.Add("Member does not have Birth Date set");

            if (Member.Ethnicity.IsNullOrEmpty())
                validationMessages.Add("Member does not have Ethnicity set");

            if (Member.Language.IsNullOrEmpty())
                validationMessages.Add("Member does not have Language set");

            if (Member.Race.IsNullOrEmpty())
                validationMessages.Add("Member does not have Race set");

            // The active-date check comes last, but any message in the list blocks submitting,
            // accepting and RPC submission alike.
            if (!Enrollment.ActiveDate.HasValue)
                validationMessages.Add("An Active Date is required.");
        }
        /// <summary>
        /// Closes without saving. The records list is not restored, so anything already written
        /// into it stays until the parent reacts to ChangeCanceled.
        /// </summary>
        private async Task CloseDialog()
        {
            validationMessages.Clear();
            newRecord = null;
            Visible = false;

            await this.ChangeCanceled.InvokeAsync();
        }
        /// <summary>
        /// Nothing is persisted here. It resets the draft and window state and leaves saving to the
        /// ChangeConfirmed handler. AddNewRecord, AddDisenrollRecord, Enroll and SubmitRpc all
        /// finish through it, so each of them also closes the window.
        /// </summary>
        private async Task Save()
        {
            validationMessages.Clear();
            newRecord = null;
            Visible = false;

            await this.ChangeConfirmed.InvokeAsync();
        }

        /// <summary>
        /// Returns early while any validation message exists. Otherwise it asks the API whether an
        /// RPC is required for the draft's effective date. A true answer switches the draft from
        /// Pending to RpcRequired; a null response or false leaves it Pending.
        /// </summary>
        private async Task AddNewRecord()
        {
            if (validationMessages.Any())
            {
                return;
            }

            var enrollmentDateTimeModel = newRecord.EnrollmentDate ?? Enrollment.ActiveDate;
            
            var memberEnrollmentStatus = await ApiService.GetAsync<Enrollment, MemberEnrollmentStatusModel>(new Dictionary<string, string> { { "enrollmentDate", enrollmentDateTimeModel.ToShortDateString() } }, "rpcrequired");
            if (memberEnrollmentStatus?.RpcRequired ?? false)
            {
                this.newRecord.Status = MedicareDataRecordStatus.RpcRequired;
            }

            // The draft must be added before Save runs, because Save sets newRecord to null.
            Enrollment.MedicareDataRecords.Add(newRecord);
            await this.Save();
            newRecord = null;
        }

        /// <summary>
        /// Only creates a pending disenrollment draft with no date or reason. The next render shows
        /// the disenroll form for the user to fill in.
        /// </summary>
        private async Task DisEnroll()
        {
            disenrollRecord = new MedicareDataRecord { Status = MedicareDataRecordStatus.Pending, TransactionType = MedicareDataRecordTransactionType.ModelPlanDisenrollment };
        }

        /// <summary>
        /// Returns silently, with no message, when the date or the reason is missing, so the form
        /// simply stays open.
        /// </summary>
        private async Task AddDisenrollRecord()
        {
            if (!disenrollRecord.DisenrollmentDate.HasValue)
            {
                return;
            }
            if (disenrollRecord.DisenrollmentReason.IsNullOrEmpty())
            {
                return;
            }
            Enrollment.MedicareDataRecords.Add(disenrollRecord);
            await this.Save();
            disenrollRecord = null;
        }

        /// <summary>
        /// Marks the record Accepted and saves. It is skipped while validation messages exist, and
        /// in that case the confirmation dialog still closes.
        /// </summary>
        private async Task Enroll(MedicareDataRecord record)
        {
            if (validationMessages.Any())
            {
                return;
            }

            record.Status = MedicareDataRecordStatus.Accepted;

            await this.Save();
        }

        /// <summary>
        /// Only remembers the row and opens the Accept confirmation; the status changes in
        /// OnEnrollDialogYes.
        /// </summary>
        private async Task OnEnrollClick(MedicareDataRecord record)
        {
            selectedRecord = record;
            isEnrollDialogVisible = true;
        }

        /// <summary>
        /// The dialog flag is reset after Enroll has finished, including when Enroll returned
        /// early.
        /// </summary>
        private async Task OnEnrollDialogYes()
        {
            await Enroll(selectedRecord);
            isEnrollDialogVisible = false;
        }

        /// <summary>
        /// Forgets the row and closes the dialog without touching the record.
        /// </summary>
        private async Task OnEnrollDialogNo()
        {
            selectedRecord = null;
            isEnrollDialogVisible = false;
        }

        /// <summary>
        /// Only remembers the row and opens the RPC confirmation; the status changes in
        /// OnSubmitRpcDialogYes.
        /// </summary>
        private async Task OnSubmitRpcClick(MedicareDataRecord record)
        {
            selectedRecord = record;
            isRpcSubmittedDialogVisible = true;
        }

        /// <summary>
        /// The dialog flag is reset after SubmitRpc has finished, including when SubmitRpc returned
        /// early.
        /// </summary>
        private async Task OnSubmitRpcDialogYes()
        {
            await SubmitRpc(selectedRecord);
            isRpcSubmittedDialogVisible = false;
        }

        /// <summary>
        /// Forgets the row and closes the dialog without touching the record.
        /// </summary>
        private async Task OnSubmitRpcDialogNo()
        {
            selectedRecord = null;
            isRpcSubmittedDialogVisible = false;
        }

        /// <summary>
        /// Sets the status to RpcSubmitted and the submitted date to today, replacing any date
        /// entered in the grid, then saves. After this, PendingEnrollment returns true for the
        /// record, so Accept becomes available.
        /// </summary>
        private async Task SubmitRpc(MedicareDataRecord record)
        {
            if (validationMessages.Any())
            {
                return;
            }

            record.Status = MedicareDataRecordStatus.RpcSubmitted;
            record.SubmittedDate = DateTime.Today;

            await this.Save();
        }

        /// <summary>
        /// Commits an in-cell edit. It finds the original row in the list by reference through the
        /// grid state, then copies only SubmittedDate and Notes onto it. It does not call Save, so
        /// the parent sees these changes only through a later Save or CloseDialog.
        /// </summary>
        void UpdateHandler(GridCommandEventArgs args)
        {
            var updatedItem = (MedicareDataRecord)args.Item;
            var state = medicareDataGrid?.GetState();

            if (state.EditItem != null)
            {
                var item = Enrollment.MedicareDataRecords.FirstOrDefault(s => s == state.OriginalEditItem);
                item.SubmittedDate = updatedItem.SubmittedDate;
                item.Notes = updatedItem.Notes;

                // A submitted date on an RpcRequired row promotes it to RpcSubmitted. For example,
                // opening the editor on such a row fills in today, and committing it moves the row
                // to RpcSubmitted.
                if (updatedItem.SubmittedDate.HasValue && item.Status == MedicareDataRecordStatus.RpcRequired)
                {
                    item.Status = MedicareDataRecordStatus.RpcSubmitted;
                }
            }
        }
    }
}
