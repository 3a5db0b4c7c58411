/*
 * Renders a modal window for creating or reviewing a monthly balance and for editing the capitated
 * payments listed inside it. The MonthlyBalance parameter is edited in place. The header fields,
 * the draft payment row and the grid's in-cell editors all write directly into it or into its
 * CapitatedPayments collection. The window's Save, Delete and Close actions only raise OnUpdate,
 * OnDelete (after a confirmation) or OnCancel, so the parent decides what to do with the edited
 * object. A balance with a null Id gets editable service month, member, benefit plan and payment
 * source fields, and choosing a member loads that member's plans through the API; a balance with
 * an Id shows those fields as plain text. The payment editing controls and the Save and Delete
 * actions appear only when StateService grants the matching Billing permission.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    /// <summary>
    /// Permission checks throughout the render go through StateService.HasPermission with
    /// SecureArea.Billing, asking for AccessLevel.Update for edits and AccessLevel.Delete for
    /// removals.
    /// </summary>
    public class MonthlyBalanceDialog : MComponent
    {
        /// <summary>
        /// Used only by LoadBenefitPlans, to fetch the selected member's active enrollments; saving
        /// and deleting are left to the parent.
        /// </summary>
        [Inject] private IApiService ApiService { get; set; }

        /// <summary>
        /// The object being edited. A null Id marks a balance that has not been saved, and that
        /// switches the header to editable pickers. Render code reads BenefitPlan.Id and
        /// PaymentSource.Id without null checks, so both BenefitPlan and PaymentSource must be
        /// non-null whenever Id is null.
        /// </summary>
        [Parameter] public MonthlyBalance MonthlyBalance { get; set; }
        /// <summary>
        /// Options for the payment source drop-down. The chosen item is cast to PaymentSourceInfo
        /// when it is assigned to MonthlyBalance.
        /// </summary>
        [Parameter] public List<PaymentSource> PaymentSources { get; set; }
        /// <summary>
        /// Options for the benefit plan drop-down. LoadBenefitPlans also reassigns this parameter,
        /// so a value set by the parent on a later parameter update replaces the list loaded here.
        /// </summary>
        [Parameter] public List<BenefitPlanInfo> SelectedMemberBenefitPlans { get; set; }
        /// <summary>
        /// Raised with no arguments by the Save action; the parent is expected to read the
        /// MonthlyBalance it passed in, which this component has been mutating.
        /// </summary>
        [Parameter] public EventCallback OnUpdate { get; set; }
        [Parameter] public EventCallback OnCancel { get; set; }
        /// <summary>
        /// Raised only after the user accepts the delete confirmation dialog.
        /// </summary>
        [Parameter] public EventCallback OnDelete { get; set; }

        /// <summary>
        /// Supplies ConfirmAsync for the delete prompt, so an ancestor must provide the cascading
        /// DialogFactory before DeleteMonthlyBalance runs.
        /// </summary>
        [CascadingParameter]
        public Telerik.Blazor.DialogFactory Dialogs { get; set; }

        /// <summary>
        /// Filled by the reference capture at the end of the grid markup after it renders.
        /// UpdateCapitatedPayment and CloseEditorAndSave use it to read and write the grid's edit
        /// state.
        /// </summary>
        private TelerikGrid<CapitatedPayment> capitatedPaymentsGrid;
        /// <summary>
        /// Draft payment for the input row above the grid. While it is null, only the New button is
        /// shown. It joins MonthlyBalance.CapitatedPayments only when AddNewCapitatedPayment runs,
        /// so discarding it leaves the balance unchanged.
        /// </summary>
        private CapitatedPayment newCapitatedPayment;

        /// <summary>
        /// Controls whether the Save action is visible. It is true only when the member, the
        /// benefit plan and the payment source are all present with a non-null Id. After a member
        /// with two plans is chosen, LoadBenefitPlans puts an empty BenefitPlanInfo in place, so
        /// Save stays hidden until that empty plan is replaced by a plan from the drop-down.
        /// </summary>
        private bool CanSaveNewMonthlyBalance
        {
            get
            {
                if (MonthlyBalance?.Member?.Id != null)
                {
                    if (MonthlyBalance?.BenefitPlan?.Id != null)
                    {
                        return MonthlyBalance?.PaymentSource?.Id != null;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Feeds the grid. Rows are sorted by AccountingDate, ties are broken by
        /// PaymentTypeOrder(), and remaining ties by CreatedDate. Null accounting dates sort before
        /// all dates. The query is lazy and is rebuilt on every render, so added or edited rows
        /// take their new place on the next render.
        /// </summary>
        private IEnumerable<CapitatedPayment> orderedCapitatedPayments
        {
            get
            {
                return MonthlyBalance.CapitatedPayments.OrderBy(p => p.AccountingDate)
                    .ThenBy(p => p.PaymentTypeOrder())
                    .ThenBy(p => p.CreatedDate);
            }
        }

        /// <summary>
        /// Persists nothing itself; it only hands control to the parent's OnUpdate handler.
        /// </summary>
        private async Task SaveMonthlyBalance()
        {
            await OnUpdate.InvokeAsync();
        }

        /// <summary>
        /// Asks the user first. If the user declines, the method returns and OnDelete is never
        /// raised.
        /// </summary>
        private async Task DeleteMonthlyBalance()
        {
            var confirmation = await Dialogs.ConfirmAsync("Are you sure you want to delete this monthly balance?", "Delete Confirmation");
            if (!confirmation)
            {
                return;
            }

            await OnDelete.InvokeAsync();
        }

        /// <summary>
        /// Wrapped by EventCallback.Factory.Create as a plain action, so the close click does not
        /// wait for the parent's OnCancel handler to finish.
        /// </summary>
        private async void CloseMonthlyBalanceWindow()
        {
            await OnCancel.InvokeAsync();
        }

        /// <summary>
        /// Builds a fixed, non-draggable modal window with title, action buttons and content. The
        /// integer passed to each builder call is a sequence number that Blazor uses to match
        /// output between renders. Each number must stay unique and unchanged for its call site,
        /// and a newly inserted call needs a new number rather than a renumbering of the existing
        /// ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<Telerik.Blazor.Components.TelerikWindow>(0);
            __builder.AddComponentParameter(1, "Draggable", false);
            __builder.AddComponentParameter(2, "Modal", true);
            __builder.AddComponentParameter(3, "Visible", true);
            __builder.AddComponentParameter(4, "Height", "75%");
            __builder.AddAttribute(5, "WindowTitle", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddMarkupContent(6, "\n        Monthly Balance\n    ");
            }
            ));
            __builder.AddAttribute(7, "WindowActions", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(8);
                __builder2.AddComponentParameter(9, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, DeleteMonthlyBalance));
                __builder2.AddComponentParameter(10, "Icon", SvgIcon.Trash);
                // The trash action is hidden without Delete permission, and also for a balance
                // that has no Id yet, since there is nothing stored to delete.
                __builder2.AddComponentParameter(11, "Hidden", !StateService.HasPermission(SecureArea.Billing, AccessLevel.Delete) || MonthlyBalance.Id == null);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(12, "\n        ");
                __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(13);
                __builder2.AddComponentParameter(14, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, SaveMonthlyBalance));
                __builder2.AddComponentParameter(15, "Icon", SvgIcon.Save);
                // The save action requires Update permission, and also requires
                // CanSaveNewMonthlyBalance, which applies to existing balances as well as new
                // ones.
                __builder2.AddComponentParameter(16, "Hidden", !StateService.HasPermission(SecureArea.Billing, AccessLevel.Update) || !CanSaveNewMonthlyBalance);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(17, "\n        ");
                __builder2.OpenComponent<Telerik.Blazor.Components.WindowAction>(18);
                __builder2.AddComponentParameter(19, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, CloseMonthlyBalanceWindow));
                __builder2.AddComponentParameter(20, "Icon", SvgIcon.X);
                __builder2.CloseComponent();
            }
            ));
            __builder.AddAttribute(21, "WindowContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                // A null Id chooses the editable header. Any stored balance instead renders the
                // same four fields as read-only text further down.
                if (MonthlyBalance.Id == null)
                {
                    __builder2.OpenComponent<StackedField>(22);
                    __builder2.AddComponentParameter(23, "Label", "Service Month");
                    __builder2.AddAttribute(24, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Telerik.Blazor.Components.TelerikDatePicker<DateTime>>(25);
                        // The Year calendar view lets the user pick a month rather than a day, and
                        // the picker writes straight into MonthlyBalance.ServiceMonth.
                        __builder3.AddComponentParameter(26, "View", Telerik.Blazor.CalendarView.Year);
                        __builder3.AddComponentParameter(27, "Format", "M-yyyy");
                        __builder3.AddComponentParameter(28, "Class", "garmelin-textbox");
                        __builder3.AddComponentParameter(29, "Value", MonthlyBalance.ServiceMonth);
                        __builder3.AddAttribute(30, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DateTime>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => MonthlyBalance.ServiceMonth = __value, MonthlyBalance.ServiceMonth)));
                        __builder3.AddAttribute(31, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<DateTime>>)(() => MonthlyBalance.ServiceMonth));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(32, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(33);
                    __builder2.AddComponentParameter(34, "Label", "Member");
                    __builder2.AddAttribute(35, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<MemberSelect>(36);
                        // Any member change also calls LoadBenefitPlans, which refreshes the plan
                        // list and resets the chosen plan for the new member.
                        __builder3.AddAttribute(37, "MemberChangedParentCallback", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, LoadBenefitPlans));
                        __builder3.AddComponentParameter(38, "Member", MonthlyBalance.Member);
                        __builder3.AddAttribute(39, "MemberChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Garmelin.Models.MemberInfo>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => MonthlyBalance.Member = __value, MonthlyBalance.Member)));
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(40, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(41);
                    __builder2.AddComponentParameter(42, "Label", "Benefit Plan");
                    __builder2.AddAttribute(43, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<Garmelin.Models.BenefitPlanInfo, string>>(44);
                        // The options come from SelectedMemberBenefitPlans, which LoadBenefitPlans
                        // sets to null when no member is selected.
                        __builder3.AddAttribute(45, "Data", SelectedMemberBenefitPlans);
                        __builder3.AddComponentParameter(46, "ValueField", "Id");
                        __builder3.AddComponentParameter(47, "TextField", "Name");
                        // Reads through BenefitPlan without a null check. This is why
                        // LoadBenefitPlans installs an empty BenefitPlanInfo instead of null when
                        // it clears the plan.
                        __builder3.AddComponentParameter(48, "Value", MonthlyBalance.BenefitPlan.Id);
                        __builder3.AddAttribute(49, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => MonthlyBalance.BenefitPlan.Id));
                        __builder3.AddAttribute(50, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, delegate(string value)
                            {
                                // Stores the whole plan object found by Id, not only the Id
                                // string. Find yields null when no plan in the list has that Id.
                                MonthlyBalance.BenefitPlan = SelectedMemberBenefitPlans.Find(b => b.Id == value);
                            }));
                        __builder3.AddComponentParameter(51, "Class", "garmelin-dropdownlist");
                        __builder3.AddComponentParameter(52, "Width", "200px");
                        // The plan list stays disabled until a member object is set, because the
                        // plans depend on the member.
                        __builder3.AddComponentParameter(53, "Enabled", MonthlyBalance.Member != null);
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(54, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(55);
                    __builder2.AddComponentParameter(56, "Label", "Payment Source");
                    __builder2.AddAttribute(57, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<Garmelin.Models.PaymentSource, string>>(58);
                        __builder3.AddAttribute(59, "Data", PaymentSources);
                        __builder3.AddComponentParameter(60, "ValueField", "Id");
                        __builder3.AddComponentParameter(61, "TextField", "Name");
                        __builder3.AddComponentParameter(62, "Value", MonthlyBalance.PaymentSource.Id);
                        __builder3.AddAttribute(63, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => MonthlyBalance.PaymentSource.Id));
                        __builder3.AddAttribute(64, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, delegate(string value)
                            {
                                // The explicit cast succeeds only when the matched item is a
                                // PaymentSourceInfo at runtime. When no Id matches, the cast is
                                // applied to null and stores null.
                                MonthlyBalance.PaymentSource = (PaymentSourceInfo)PaymentSources.Find(p => p.Id == value);
                            }));
                        __builder3.AddComponentParameter(65, "Class", "garmelin-dropdownlist");
                        __builder3.AddComponentParameter(66, "Width", "200px");
                        __builder3.CloseComponent();
                    }
                    ));
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenComponent<StackedField>(67);
                    __builder2.AddComponentParameter(68, "Label", "Service Month");
                    __builder2.AddAttribute(69, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        // Uses a shorter format than the editor: month without padding, a dash,
                        // then the two-digit year.
                        __builder3.AddContent(70, MonthlyBalance.ServiceMonth.ToString("M-yy"));
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(71, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(72);
                    __builder2.AddComponentParameter(73, "Label", "Member");
                    __builder2.AddAttribute(74, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(75, MonthlyBalance.Member.FormatFullNameLastFirstId());
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(76, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(77);
                    __builder2.AddComponentParameter(78, "Label", "Benefit Plan");
                    __builder2.AddAttribute(79, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(80, MonthlyBalance.BenefitPlan.Name);
                    }
                    ));
                    __builder2.CloseComponent();
                    __builder2.AddMarkupContent(81, "\n            ");
                    __builder2.OpenComponent<StackedEditField>(82);
                    __builder2.AddComponentParameter(83, "Label", "Payment Source");
                    __builder2.AddAttribute(84, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                        __builder3.AddContent(85, MonthlyBalance.PaymentSource.Name);
                    }
                    ));
                    __builder2.CloseComponent();
                }
                // Both the draft row and the New button need Update permission, so a read-only
                // user sees just the grid.
                if (StateService.HasPermission(SecureArea.Billing, AccessLevel.Update))
                {
                    if (newCapitatedPayment != null)
                    {
                        __builder2.OpenElement(86, "div");
                        __builder2.AddAttribute(87, "class", "new-item");
                        __builder2.AddAttribute(88, "style", "height:40px; width: 700px;");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikDatePicker<DateTime?>>(89);
                        __builder2.AddComponentParameter(90, "Format", "M-yy");
                        __builder2.AddComponentParameter(91, "View", Telerik.Blazor.CalendarView.Year);
                        __builder2.AddComponentParameter(92, "Width", "85px");
                        __builder2.AddComponentParameter(93, "Class", "garmelin-datepicker");
                        // Draft row editors bind directly to the newCapitatedPayment object, so
                        // values typed here persist across re-renders until Add or the X button
                        // runs.
                        __builder2.AddComponentParameter(94, "Value", newCapitatedPayment.AccountingDate);
                        __builder2.AddAttribute(95, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DateTime?>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => newCapitatedPayment.AccountingDate = __value, newCapitatedPayment.AccountingDate)));
                        __builder2.AddAttribute(96, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<DateTime?>>)(() => newCapitatedPayment.AccountingDate));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(97, "\n\n\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<Garmelin.Models.Extensions.EnumModel<Garmelin.Models.PaymentType>, Garmelin.Models.PaymentType>>(98);
                        __builder2.AddComponentParameter(99, "Class", "garmelin-dropdownlist");
                        __builder2.AddComponentParameter(100, "Data", Garmelin.Models.Extensions.GetEnumModels<PaymentType>(true));
                        __builder2.AddComponentParameter(101, "TextField", "DisplayField");
                        __builder2.AddComponentParameter(102, "ValueField", "ValueField");
                        __builder2.AddComponentParameter(103, "Width", "120px");
                        __builder2.AddComponentParameter(104, "Value", newCapitatedPayment.PaymentType);
                        __builder2.AddAttribute(105, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<PaymentType>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => newCapitatedPayment.PaymentType = __value, newCapitatedPayment.PaymentType)));
                        __builder2.AddAttribute(106, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<PaymentType>>)(() => newCapitatedPayment.PaymentType));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(107, "\n\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikTextBox>(108);
                        __builder2.AddComponentParameter(109, "Class", "garmelin-textbox");
                        __builder2.AddComponentParameter(110, "Width", "120px");
                        __builder2.AddComponentParameter(111, "Placeholder", "note...");
                        __builder2.AddComponentParameter(112, "Value", newCapitatedPayment.Note);
                        __builder2.AddAttribute(113, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => newCapitatedPayment.Note = __value, newCapitatedPayment.Note)));
                        __builder2.AddAttribute(114, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<string>>)(() => newCapitatedPayment.Note));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(115, "\n\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikNumericTextBox<decimal>>(116);
                        __builder2.AddComponentParameter(117, "Class", "garmelin-textbox");
                        // Amount limits depend on the selected type: WithHoldRefund must be at
                        // least 0.01, while Charge and Payment must be at most -0.01. For example,
                        // a Charge accepts -25.00 but not 25.00, and Adjustment and any other type
                        // is unbounded. The limits are recomputed on each render from the current
                        // PaymentType, but the Amount already entered is not changed here.
                        __builder2.AddComponentParameter(118, "Min", newCapitatedPayment.PaymentType == PaymentType.WithHoldRefund ? 0.01M : decimal.MinValue);
                        __builder2.AddComponentParameter(119, "Max", newCapitatedPayment.PaymentType == PaymentType.Charge || newCapitatedPayment.PaymentType == PaymentType.Payment ? -0.01M : decimal.MaxValue);
                        __builder2.AddComponentParameter(120, "Width", "80px");
                        __builder2.AddComponentParameter(121, "Value", newCapitatedPayment.Amount);
                        __builder2.AddAttribute(122, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => newCapitatedPayment.Amount = __value, newCapitatedPayment.Amount)));
                        __builder2.AddAttribute(123, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<decimal>>)(() => newCapitatedPayment.Amount));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(124, "\n\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(125);
                        __builder2.AddComponentParameter(126, "Class", "float-end");
                        __builder2.AddComponentParameter(127, "Icon", SvgIcon.X);
                        __builder2.AddComponentParameter(128, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, delegate()
                        {
                            // Discards the draft just by dropping the reference; it was never
                            // added to the collection.
                            newCapitatedPayment = null;
                        }));
                        __builder2.CloseComponent();
                        __builder2.AddMarkupContent(129, "\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(130);
                        __builder2.AddComponentParameter(131, "Class", "float-end");
                        __builder2.AddComponentParameter(132, "Icon", SvgIcon.Plus);
                        __builder2.AddComponentParameter(133, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, AddNewCapitatedPayment));
                        // Add stays disabled while the accounting date is cleared. The nullable
                        // picker allows clearing, even though CreateNewCapitatedPayment always
                        // starts with a date.
                        __builder2.AddComponentParameter(134, "Enabled", newCapitatedPayment.AccountingDate != null);
                        __builder2.AddAttribute(135, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(136, "Add");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                    else
                    {
                        __builder2.OpenElement(137, "div");
                        __builder2.AddAttribute(138, "style", "padding: 5px; height:40px; width: 700px;");
                        __builder2.AddMarkupContent(139, "\n                    &nbsp;\n                    ");
                        __builder2.OpenComponent<Telerik.Blazor.Components.TelerikButton>(140);
                        __builder2.AddComponentParameter(141, "Class", "float-end");
                        __builder2.AddComponentParameter(142, "Icon", SvgIcon.Plus);
                        // Creates the draft, which switches this block to the input row on the
                        // next render.
                        __builder2.AddComponentParameter(143, "OnClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewCapitatedPayment));
                        __builder2.AddAttribute(144, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                            __builder3.AddContent(145, "New");
                        }
                        ));
                        __builder2.CloseComponent();
                        __builder2.CloseElement();
                    }
                }
                __builder2.OpenComponent<Telerik.Blazor.Components.TelerikGrid<Garmelin.Models.CapitatedPayment>>(146);
                // Receives a freshly sorted sequence on each render, so the grid always reflects
                // the current contents of CapitatedPayments.
                __builder2.AddComponentParameter(147, "Data", orderedCapitatedPayments);
                __builder2.AddComponentParameter(148, "Class", "no-scroll");
                __builder2.AddComponentParameter(149, "Size", Telerik.Blazor.ThemeConstants.Grid.Size.Small);
                __builder2.AddComponentParameter(150, "Sortable", true);
                // With in-cell editing, the grid raises OnUpdate when an edited cell is committed,
                // and OnDelete comes from the command button below.
                __builder2.AddComponentParameter(151, "EditMode", Telerik.Blazor.GridEditMode.Incell);
                // Both handlers are synchronous; they only change the in-memory collection or its
                // items.
                __builder2.AddAttribute(152, "OnDelete", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridCommandEventArgs>(this, new System.Action<Telerik.Blazor.Components.GridCommandEventArgs>(DeleteCapitatedPayment)));
                __builder2.AddAttribute(153, "OnUpdate", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Telerik.Blazor.Components.GridCommandEventArgs>(this, new System.Action<Telerik.Blazor.Components.GridCommandEventArgs>(UpdateCapitatedPayment)));
                __builder2.AddComponentParameter(154, "Width", "700px");
                // The Sum aggregate on Amount is what the Amount column's FooterTemplate reads as
                // Sum.
                __builder2.AddAttribute(155, "GridAggregates", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridAggregate>(156);
                    __builder3.AddComponentParameter(157, "Field", "Amount");
                    __builder3.AddComponentParameter(158, "Aggregate", Telerik.Blazor.GridAggregateType.Sum);
                    __builder3.CloseComponent();
                }
                ));
                __builder2.AddAttribute(159, "GridColumns", (Microsoft.AspNetCore.Components.RenderFragment)((__builder3) => {
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridColumn>(160);
                    __builder3.AddComponentParameter(161, "Title", "Acct Month");
                    __builder3.AddComponentParameter(162, "Field", "AccountingDate");
                    __builder3.AddComponentParameter(163, "DisplayFormat", "{0:M-yyyy}");
                    __builder3.AddComponentParameter(164, "Width", "90px");
                    // Without Update permission the column is display-only and its editor template
                    // is never shown.
                    __builder3.AddComponentParameter(165, "Editable", StateService.HasPermission(SecureArea.Billing, AccessLevel.Update));
                    __builder3.AddAttribute(166, "EditorTemplate", (Microsoft.AspNetCore.Components.RenderFragment<object>)((capitatedPaymentContext) => (__builder4) => {
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikDatePicker<DateTime?>>(167);
                        __builder4.AddComponentParameter(168, "Format", "M-yy");
                        __builder4.AddComponentParameter(169, "View", Telerik.Blazor.CalendarView.Year);
                        __builder4.AddComponentParameter(170, "Class", "garmelin-datepicker");
                        // Closing the month picker's popup runs CloseEditorAndSave. That copies
                        // the edited values back onto the list item and ends the in-cell edit
                        // through the grid state, instead of waiting for the grid's own commit.
                        __builder4.AddAttribute(171, "OnClose", Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, CloseEditorAndSave));
                        __builder4.AddComponentParameter(172, "Width", "85px");
                        __builder4.AddComponentParameter(173, "Value", ((CapitatedPayment)capitatedPaymentContext).AccountingDate);
                        __builder4.AddAttribute(174, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<DateTime?>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => ((CapitatedPayment)capitatedPaymentContext).AccountingDate = __value, ((CapitatedPayment)capitatedPaymentContext).AccountingDate)));
                        __builder4.AddAttribute(175, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<DateTime?>>)(() => ((CapitatedPayment)capitatedPaymentContext).AccountingDate));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(176, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridColumn>(177);
                    __builder3.AddComponentParameter(178, "Title", "File Date");
                    __builder3.AddComponentParameter(179, "Field", "FileDate");
                    // File date is always read-only; it is shown here only for reference.
                    __builder3.AddComponentParameter(180, "Editable", false);
                    __builder3.AddComponentParameter(181, "Width", "75px");
                    __builder3.AddAttribute(182, "Template", (Microsoft.AspNetCore.Components.RenderFragment<object>)((capitatedPaymentContext) => (__builder4) => {
                        var c = (CapitatedPayment)capitatedPaymentContext;
                        // When a TCN exists, the date is wrapped in a div whose title shows the
                        // TCN on hover. A null FileDate renders nothing in either branch.
                        if (c.TCN.IsNotNullOrEmpty())
                        {
                            __builder4.OpenElement(183, "div");
                            __builder4.AddAttribute(184, "title", "TCN: " + c.TCN);
                            __builder4.AddContent(185, c.FileDate?.ToString("M-yyyy"));
                            __builder4.CloseElement();
                        }
                        else
                            __builder4.AddContent(186, c.FileDate?.ToString("M-yyyy"));
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(187, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridColumn>(188);
                    __builder3.AddComponentParameter(189, "Title", "Type");
                    __builder3.AddComponentParameter(190, "Field", "PaymentType");
                    __builder3.AddComponentParameter(191, "Width", "120px");
                    __builder3.AddComponentParameter(192, "Editable", StateService.HasPermission(SecureArea.Billing, AccessLevel.Update));
                    __builder3.AddAttribute(193, "EditorTemplate", (Microsoft.AspNetCore.Components.RenderFragment<object>)((capitatedPaymentContext) => (__builder4) => {
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikDropDownList<Garmelin.Models.Extensions.EnumModel<Garmelin.Models.PaymentType>, Garmelin.Models.PaymentType>>(194);
                        __builder4.AddComponentParameter(195, "Data", Garmelin.Models.Extensions.GetEnumModels<PaymentType>(true));
                        __builder4.AddComponentParameter(196, "TextField", "DisplayField");
                        __builder4.AddComponentParameter(197, "ValueField", "ValueField");
                        __builder4.AddComponentParameter(198, "Width", "110px");
                        __builder4.AddComponentParameter(199, "Class", "garmelin-dropdownlist");
                        __builder4.AddComponentParameter(200, "Value", ((CapitatedPayment)capitatedPaymentContext).PaymentType);
                        __builder4.AddAttribute(201, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<PaymentType>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => ((CapitatedPayment)capitatedPaymentContext).PaymentType = __value, ((CapitatedPayment)capitatedPaymentContext).PaymentType)));
                        __builder4.AddAttribute(202, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<PaymentType>>)(() => ((CapitatedPayment)capitatedPaymentContext).PaymentType));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(203, "\n\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridColumn>(204);
                    __builder3.AddComponentParameter(205, "Title", "Note");
                    __builder3.AddComponentParameter(206, "Field", "Note");
                    __builder3.AddComponentParameter(207, "Editable", StateService.HasPermission(SecureArea.Billing, AccessLevel.Update));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(208, "\n\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridColumn>(209);
                    __builder3.AddComponentParameter(210, "Title", "Amount");
                    __builder3.AddComponentParameter(211, "Field", "Amount");
                    __builder3.AddComponentParameter(212, "DisplayFormat", "{0:C}");
                    __builder3.AddComponentParameter(213, "Editable", StateService.HasPermission(SecureArea.Billing, AccessLevel.Update));
                    __builder3.AddAttribute(214, "FooterTemplate", (Microsoft.AspNetCore.Components.RenderFragment<Telerik.Blazor.Components.FooterTemplateContext>)((capitatedPaymentContext) => (__builder4) => {
                        // The footer total is shown, styled with the danger class, only when the
                        // payments do not sum to zero, so a balanced list shows an empty footer. A
                        // null Sum also passes this test, and the ?. then leaves the span empty.
                        if (capitatedPaymentContext.Sum != 0)
                        {
                            __builder4.OpenElement(215, "span");
                            __builder4.AddAttribute(216, "class", "danger");
                            __builder4.AddContent(217, capitatedPaymentContext.Sum?.ToString("C"));
                            __builder4.CloseElement();
                        }
                    }
                    ));
                    __builder3.AddAttribute(218, "EditorTemplate", (Microsoft.AspNetCore.Components.RenderFragment<object>)((capitatedPaymentContext) => (__builder4) => {
                        var capitatedPayment = (CapitatedPayment)capitatedPaymentContext;
                        __builder4.OpenComponent<Telerik.Blazor.Components.TelerikNumericTextBox<decimal>>(219);
                        // Limits entry to two decimal places, which matches the currency display
                        // format of this column.
                        __builder4.AddComponentParameter(220, "Decimals", 2);
                        __builder4.AddComponentParameter(221, "Class", "garmelin-textbox");
                        // Applies the same type-dependent bounds as the draft row: at least 0.01
                        // for WithHoldRefund, and at most -0.01 for Charge and Payment.
                        __builder4.AddComponentParameter(222, "Min", capitatedPayment.PaymentType == PaymentType.WithHoldRefund ? 0.01M : decimal.MinValue);
                        __builder4.AddComponentParameter(223, "Max", capitatedPayment.PaymentType == PaymentType.Charge || capitatedPayment.PaymentType == PaymentType.Payment ? -0.01M : decimal.MaxValue);
                        __builder4.AddComponentParameter(224, "Value", capitatedPayment.Amount);
                        __builder4.AddAttribute(225, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<decimal>(this, Microsoft.AspNetCore.Components.EventCallback.Factory.CreateInferred(this, __value => capitatedPayment.Amount = __value, capitatedPayment.Amount)));
                        __builder4.AddAttribute(226, "ValueExpression", (System.Linq.Expressions.Expression<System.Func<decimal>>)(() => capitatedPayment.Amount));
                        __builder4.CloseComponent();
                    }
                    ));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(227, "\n                ");
                    __builder3.OpenComponent<Telerik.Blazor.Components.GridCommandColumn>(228);
                    __builder3.AddComponentParameter(229, "Width", "40px");
                    __builder3.AddAttribute(230, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<object>)((capitatedPaymentContext) => (__builder4) => {
                        // Without Delete permission the command column still renders, but its
                        // cells are empty.
                        if (StateService.HasPermission(SecureArea.Billing, AccessLevel.Delete))
                        {
                            __builder4.OpenComponent<Telerik.Blazor.Components.GridCommandButton>(231);
                            __builder4.AddComponentParameter(232, "Command", "Delete");
                            __builder4.AddComponentParameter(233, "Icon", SvgIcon.Trash);
                            __builder4.CloseComponent();
                        }
                    }
                    ));
                    __builder3.CloseComponent();
                }
                ));
                // Keeps the grid instance so the edit handlers can call GetState and SetStateAsync
                // on it.
                __builder2.AddComponentReferenceCapture(234, (__value) => {
                    capitatedPaymentsGrid = (TelerikGrid<CapitatedPayment>)__value;
                }
                );
                __builder2.CloseComponent();
            }
            ));
            __builder.CloseComponent();
        }

        /// <summary>
        /// Removes the first element of the collection that is equal to args.Item; if no element
        /// matches, the list is unchanged. No API call happens here, so the removal lasts only as
        /// long as the parent keeps or saves this MonthlyBalance.
        /// </summary>
        private void DeleteCapitatedPayment(GridCommandEventArgs args)
        {
            var payment = (CapitatedPayment)args.Item;
            MonthlyBalance.CapitatedPayments.Remove(payment);
        }

        /// <summary>
        /// Reads the grid's edit state rather than args. EditItem holds the edited values, and
        /// OriginalEditItem is matched with == against the collection to find the row to change.
        /// Only Amount, Note, PaymentType and AccountingDate are copied, so any other field changed
        /// on the edit copy would not reach the list item. Unlike CloseEditorAndSave, this leaves
        /// the grid's edit state as the grid manages it.
        /// </summary>
        private void UpdateCapitatedPayment(GridCommandEventArgs args)
        {
            var state = capitatedPaymentsGrid?.GetState();
            if (state.EditItem != null)
            {
                var p = MonthlyBalance.CapitatedPayments.FirstOrDefault(s => s == state.OriginalEditItem);
                p.Amount = state.EditItem.Amount;
                p.Note = state.EditItem.Note;
                p.PaymentType = state.EditItem.PaymentType;
                p.AccountingDate = state.EditItem.AccountingDate;
            }
        }

        /// <summary>
        /// Performs the same four-field copy as UpdateCapitatedPayment. It then clears EditItem and
        /// OriginalEditItem and pushes the state back, which closes the in-cell editor. The copy
        /// must happen before clearing, because the edited values exist only in EditItem.
        /// </summary>
        private async Task CloseEditorAndSave()
        {
            var state = capitatedPaymentsGrid?.GetState();
            if (state.EditItem != null)
            {
                var p = MonthlyBalance.CapitatedPayments.FirstOrDefault(s => s == state.OriginalEditItem);
                p.Amount = state.EditItem.Amount;
                p.Note = state.EditItem.Note;
                p.PaymentType = state.EditItem.PaymentType;
                p.AccountingDate = state.EditItem.AccountingDate;
                state.EditItem = null;
                state.OriginalEditItem = null;
                await capitatedPaymentsGrid.SetStateAsync(state);
            }
        }

        /// <summary>
        /// Appends the draft object itself, not a copy, then clears the field so the input row
        /// turns back into the New button. The sorted grid places the new row by date, type order
        /// and creation time on the next render.
        /// </summary>
        private void AddNewCapitatedPayment()
        {
            MonthlyBalance.CapitatedPayments.Add(newCapitatedPayment);
            newCapitatedPayment = null;
        }

        /// <summary>
        /// Defaults the draft to an Adjustment dated from DateTime.Today.FirstDayOfMonth(), with
        /// Amount left at zero and Note unset. CreatedDate is the third sort key, so among rows
        /// sharing an accounting date and type order, the one created later is listed later.
        /// </summary>
        private void CreateNewCapitatedPayment()
        {
            newCapitatedPayment = new CapitatedPayment
            {
                PaymentType = PaymentType.Adjustment,
                AccountingDate = DateTime.Today.FirstDayOfMonth(),
                CreatedDate = DateTime.UtcNow
            };
        }

        /// <summary>
        /// Runs after each member change. When the member or its Id is missing, it clears the plan
        /// options and the chosen plan and returns without calling the API. Otherwise it asks the
        /// API for the member's "activeEnrollments". It keeps one plan per Id, with DistinctBy
        /// keeping the first occurrence, and auto-selects a plan only when exactly one remains. For
        /// example, enrollments in plans A, A and B give [A, B] with no selection, while A and A
        /// give [A] and select A.
        /// </summary>
        private async Task LoadBenefitPlans()
        {
            if (MonthlyBalance.Member?.Id == null)
            {
                SelectedMemberBenefitPlans = null;
                // An empty BenefitPlanInfo rather than null keeps the plan drop-down's Value
                // expression, MonthlyBalance.BenefitPlan.Id, from dereferencing null on the next
                // render.
                MonthlyBalance.BenefitPlan = new BenefitPlanInfo();
                return;
            }
            var enrollments = await ApiService.GetListAsync<Member, Enrollment>(MonthlyBalance.Member.Id, null, "activeEnrollments");
            SelectedMemberBenefitPlans = enrollments.Select(e => e.BenefitPlan).DistinctBy(b => b.Id).ToList();
            // Resets the plan before the optional auto-select, so a plan chosen for a previous
            // member never stays attached to the new one.
            MonthlyBalance.BenefitPlan = new BenefitPlanInfo();
            if (SelectedMemberBenefitPlans.Count == 1)
            {
                MonthlyBalance.BenefitPlan = SelectedMemberBenefitPlans[0];
            }
        }
    }
}
