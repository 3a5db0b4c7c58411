/*
 * Shows a parent-supplied list of enrollment statuses in a grouped Telerik grid and lets the user
 * add, delete and edit entries, reporting each change back through StatusListChanged. On first
 * initialization the list is wrapped in an EffectiveDateCollection that the grid binds to. The
 * plan's allowed status names are also fetched then, for the edit dropdown. Clicking a row stores
 * it in selectedStatus, which both opens the modal edit window and becomes the EditForm model, and
 * saving or closing clears it again. After each add, delete or save, a fresh ObservableCollection
 * is built from the wrapper's Items and handed to the parent, so the parent gets a new instance
 * rather than the one it passed in.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Services;
using Garmelin.Models;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;
using System;
using System.Linq.Expressions;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.Collections.ObjectModel;
using Microsoft.AspNetCore.Components.Forms;

namespace Garmelin.Components
{
    public class EnrollmentStatusGrid : ComponentBase
    {
        [Inject] private IApiService ApiService { get; set; }
        [Inject] private NotificationService NotificationService { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IStateService StateService { get; set; }
        /// <summary>
        /// Read only in OnInitializedAsync to seed StatusDateCollection; the handlers below
        /// overwrite it with a copy rebuilt from that wrapper, so a new list passed in by the
        /// parent later does not reach the grid.
        /// </summary>
        [Parameter]       public ObservableCollection<EnrollmentStatus> StatusList {get; set;}
        /// <summary>
        /// The grid's data source and the collection that add and delete act on; StatusList is
        /// derived from its Items, not the other way round.
        /// </summary>
        public            EffectiveDateCollection<EnrollmentStatus>     StatusDateCollection { get; set; }

        /// <summary>
        /// Raised after add, delete, save and close so a parent using two-way binding on StatusList
        /// picks up the current collection.
        /// </summary>
        [Parameter]       public EventCallback<ObservableCollection<EnrollmentStatus>> StatusListChanged { get; set; }
        /// <summary>
        /// Id passed once to ApiService.GetAsync&lt;BenefitPlan&gt; at initialization to load the
        /// dropdown choices.
        /// </summary>
        [Parameter]       public string BenefitPlanId { get; set; }

        /// <summary>
        /// Filled by the reference capture in BuildRenderTree once the grid has rendered; null
        /// before that.
        /// </summary>
        protected TelerikGrid<EnrollmentStatus> StatusGrid;

        /// <summary>
        /// Row being edited; non-null means the edit window is visible, and the dropdown and date
        /// picker write its Name and EffectiveDate directly.
        /// </summary>
        EnrollmentStatus selectedStatus = null;
         
        /// <summary>
        /// Allowed status names for the dropdown; stays null until the plan request in
        /// OnInitializedAsync completes.
        /// </summary>
        List<EnrollmentStatusChoice> EnrollmentStatusChoices = null;

        /// <summary>
        /// The integer passed to each builder call is a sequence number that Blazor's diffing uses
        /// to match frames between renders, so each must stay a fixed literal; added or moved calls
        /// need their own increasing numbers rather than reused ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "card shadow");

            // Header with the "New" button
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "card-header");
            __builder.AddMarkupContent(4, "<span>Status</span>\n        ");
            __builder.OpenComponent<TelerikButton>(5);
            __builder.AddComponentParameter(6, "class", "float-end");
            __builder.AddComponentParameter(7, "Icon", SvgIcon.Plus);
            // The New button adds a row through NewHandler.
            __builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NewHandler));
            __builder.AddAttribute(9, "ChildContent", (RenderFragment)(__builder2 => __builder2.AddContent(10, "New")));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\n    ");

            // Status grid
            __builder.OpenElement(12, "div");
            __builder.OpenComponent<TelerikGrid<EnrollmentStatus>>(13);
            __builder.AddComponentParameter(14, "Size", ThemeConstants.Grid.Size.Small);
            __builder.AddComponentParameter(15, "Data", StatusDateCollection);
            __builder.AddComponentParameter(16, "Groupable", true);
            // A row click selects the item for editing; OnDelete and the trash button in the
            // command column both go to DeleteHandler.
            __builder.AddComponentParameter(17, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectRow));
            __builder.AddComponentParameter(18, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
            __builder.AddComponentParameter(19, "Class", "no-scroll  no-headers-grid");
            __builder.AddComponentParameter(20, "EnableLoaderContainer", false);
            // OnStateInit supplies the initial grouping, sort and expanded rows before the grid
            // first shows data.
            __builder.AddComponentParameter(21, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<EnrollmentStatus>>(this, OnStateInitHandler));
            __builder.AddAttribute(22, "GridColumns", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<GridColumn>(23);
                // Hidden column that exists so the grid can group by EffectiveDateStatus; its
                // group header prints the raw group value.
                __builder2.AddComponentParameter(24, "Field", "EffectiveDateStatus");
                __builder2.AddComponentParameter(25, "Visible", (bool?)false);
                __builder2.AddAttribute(26, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => __builder3 => __builder3.AddContent(27, context.Value)));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(28, "\n                ");

                __builder2.OpenComponent<GridColumn>(29);
                __builder2.AddComponentParameter(30, "Field", "Name");
                __builder2.AddComponentParameter(31, "Title", "Status");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(32, "\n                ");

                __builder2.OpenComponent<GridColumn>(33);
                __builder2.AddComponentParameter(34, "Field", "EffectiveDate");
                __builder2.AddComponentParameter(35, "Title", "Effective");
                __builder2.AddComponentParameter(36, "Width", "100px");
                __builder2.AddComponentParameter(37, "DisplayFormat", "{0:MM/dd/yyyy}");
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(38, "\n                ");

                __builder2.OpenComponent<GridCommandColumn>(39);
                __builder2.AddComponentParameter(40, "Width", "60px");
                __builder2.AddAttribute(41, "ChildContent", (RenderFragment<object>)(context => __builder3 =>
                {
                    __builder3.OpenComponent<GridCommandButton>(42);
                    __builder3.AddComponentParameter(43, "Command", "Delete");
                    __builder3.AddComponentParameter(44, "Icon", SvgIcon.Trash);
                    __builder3.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
            }));
            __builder.AddComponentReferenceCapture(46, grid => StatusGrid = (TelerikGrid<EnrollmentStatus>)grid);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(47, "\n\n");

            // Edit window
            __builder.OpenComponent<TelerikWindow>(48);
            __builder.AddComponentParameter(49, "Width", "400px");
            __builder.AddComponentParameter(50, "Centered", true);
            // Visibility follows selectedStatus: a row click opens the window, and SaveSubmit and
            // CloseWindow close it by setting it back to null.
            __builder.AddComponentParameter(51, "Visible", selectedStatus != null);
            __builder.AddComponentParameter(52, "Modal", true);
            __builder.AddComponentParameter(53, "Draggable", true);
            __builder.AddAttribute(54, "WindowTitle", (RenderFragment)(__builder2 => __builder2.AddMarkupContent(55, "\n        Edit Status\n    ")));
            __builder.AddAttribute(56, "WindowActions", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<WindowAction>(57);
                __builder2.AddComponentParameter(58, "Name", "Close");
                __builder2.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseWindow));
                __builder2.CloseComponent();
            }));
            __builder.AddAttribute(60, "WindowContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenComponent<EditForm>(61);
                // The form edits the selected EnrollmentStatus object in place; OnValidSubmit
                // calls SaveSubmit only when the EditContext reports no validation messages.
                __builder2.AddComponentParameter(62, "Model", selectedStatus);
                __builder2.AddComponentParameter(63, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, SaveSubmit));
                __builder2.AddAttribute(64, "ChildContent", (RenderFragment<EditContext>)(context => __builder3 =>
                {
                    __builder3.OpenComponent<ValidationSummary>(65);
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(66, "\n\n            ");

                    __builder3.OpenComponent<StackedEditField>(67);
                    __builder3.AddComponentParameter(68, "Label", "Type");
                    __builder3.AddAttribute(69, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<TelerikDropDownList<EnrollmentStatusChoice, string>>(70);
                        __builder4.AddComponentParameter(71, "Class", "garmelin-dropdownlist");
                        __builder4.AddComponentParameter(72, "Data", EnrollmentStatusChoices);
                        __builder4.AddComponentParameter(73, "TextField", "Name");
                        // Text and value are both Name, so the dropdown stores the chosen entry's
                        // name string in selectedStatus.Name.
                        __builder4.AddComponentParameter(74, "ValueField", "Name");
                        __builder4.AddComponentParameter(75, "Width", "200px");
                        // Value, ValueChanged and ValueExpression together form the two-way
                        // binding, and ValueExpression lets validation messages find the Name
                        // field.
                        __builder4.AddComponentParameter(76, "Value", selectedStatus.Name);
                        __builder4.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => selectedStatus.Name = value));
                        __builder4.AddComponentParameter(78, "ValueExpression", (Expression<Func<string>>)(() => selectedStatus.Name));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(79, "\n            ");

                    __builder3.OpenComponent<StackedEditField>(80);
                    __builder3.AddComponentParameter(81, "Label", "Onset");
                    __builder3.AddAttribute(82, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        __builder4.OpenComponent<TelerikDatePicker<DateTime>>(83);
                        __builder4.AddComponentParameter(84, "Class", "garmelin-datepicker");
                        // The picker limits onset dates to today or earlier.
                        __builder4.AddComponentParameter(85, "Max", DateTime.Today);
                        __builder4.AddComponentParameter(86, "Value", selectedStatus.EffectiveDate);
                        __builder4.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => selectedStatus.EffectiveDate = value));
                        __builder4.AddComponentParameter(88, "ValueExpression", (Expression<Func<DateTime>>)(() => selectedStatus.EffectiveDate));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(89, "\n           \n            ");

                    __builder3.OpenElement(90, "div");
                    __builder3.AddAttribute(91, "style", "width:65px;float:right;padding-top:10px;");
                    __builder3.OpenComponent<TelerikButton>(92);
                    // Submit button: it runs the EditForm's validation and, if that passes,
                    // SaveSubmit.
                    __builder3.AddComponentParameter(93, "ButtonType", ButtonType.Submit);
                    __builder3.AddComponentParameter(94, "Icon", SvgIcon.Save);
                    __builder3.AddAttribute(95, "ChildContent", (RenderFragment)(__builder4 => __builder4.AddContent(96, "Close")));
                    __builder3.CloseComponent();
                    __builder3.CloseElement();
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // The wrapper is created only here, once per component instance.
            StatusDateCollection = new EffectiveDateCollection<EnrollmentStatus>(StatusList);
            // Only the plan's EnrollmentStatusChoices are kept; Blazor may render before this
            // await completes, so the dropdown can first receive null Data.
            EnrollmentStatusChoices = (await ApiService.GetAsync<BenefitPlan>(BenefitPlanId)).EnrollmentStatusChoices;
        }

        /// <summary>
        /// Returns the grid's starting state: grouped by EffectiveDateStatus, newest EffectiveDate
        /// first, and the first item of StatusDateCollection expanded. With an empty collection
        /// FirstOrDefault yields null, so ExpandedItems holds one null entry.
        /// </summary>
        private void OnStateInitHandler(GridStateEventArgs<EnrollmentStatus> args)
        {
            // Define state
            var state = new GridState<EnrollmentStatus>
            {
                // Group by EffectiveDateStatus
                GroupDescriptors = new List<GroupDescriptor>()
                {
                    new GroupDescriptor() { Member = "EffectiveDateStatus", MemberType = typeof(string) }
                },

                // Sort descending by EffectiveDate by default
                SortDescriptors = new List<SortDescriptor>
                {
                    new SortDescriptor { Member = "EffectiveDate", SortDirection = ListSortDirection.Descending }
                },

                // Pre-expand the first item of StatusDateCollection
                ExpandedItems = new List<EnrollmentStatus>() { StatusDateCollection.FirstOrDefault() }
            };

            // Apply state
            args.GridState = state;
        }

        /// <summary>
        /// Adds an "Active" status effective today, rebuilds StatusList from the wrapper's Items
        /// and notifies the parent; for example, with two statuses shown the wrapper then holds
        /// three and the parent receives a new three-item collection.
        /// </summary>
        async Task NewHandler(MouseEventArgs args)
        {
            StatusDateCollection.Add(new EnrollmentStatus() { Name = "Active", EffectiveDate = DateTime.Today });
            StatusList = new ObservableCollection<EnrollmentStatus>(StatusDateCollection?.Items);
            await StatusListChanged.InvokeAsync(StatusList);
        }

        // Row click event handler to activate edit mode
        private void SelectRow(GridRowClickEventArgs args)
        {
            // The pattern match ignores clicks whose item is not an EnrollmentStatus, leaving the
            // current selection as it is.
            if (args.Item is EnrollmentStatus obj)
            {
                // Setting this opens the edit window on the next render and makes this object the
                // form model.
                selectedStatus = obj;
            }
        }

        // Command delete handler
        private async Task DeleteHandler(GridCommandEventArgs args)
        {
            // Removes the clicked row from the wrapper, then publishes a fresh copy of Items so
            // the parent's list matches what the grid shows.
            var item = args.Item as EnrollmentStatus;
            StatusDateCollection.Remove(item);
            StatusList = new ObservableCollection<EnrollmentStatus>(StatusDateCollection?.Items);
            Console.WriteLine("Delete event is fired.");
            await StatusListChanged.InvokeAsync(StatusList);
        }

        /// <summary>
        /// The dropdown and date picker have already written into selectedStatus, the object the
        /// row click handed over. Saving therefore only re-copies Items, clears the selection to
        /// close the window and notifies the parent.
        /// </summary>
        private async Task SaveSubmit()
        {
            StatusList = new ObservableCollection<EnrollmentStatus>(StatusDateCollection?.Items);
            selectedStatus = null;
            // Requests a re-render so the window hides before the parent callback runs.
            StateHasChanged();
            await StatusListChanged.InvokeAsync(StatusList);
        }
        /// <summary>
        /// Closes the window without rebuilding StatusList; the parent gets the same collection
        /// instance it last received, and any edits already written into the selected object stay
        /// in place.
        /// </summary>
        private async Task CloseWindow()
        {
            selectedStatus = null;
            await StatusListChanged.InvokeAsync(StatusList);
        }
    }
}
