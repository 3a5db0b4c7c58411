/*
 * Shows a member's dated addresses in a Telerik grid, grouped by a hidden effective-date status
 * column and sorted newest first by effective date. Each row renders the address as stacked lines.
 * A trash command removes the row's item from the bound Addresses collection, then raises OnDelete
 * to the parent. Row clicks pass straight through to OnRowClick. StateService decides two things
 * at render time: whether the delete button appears, and whether rows get a class marking them
 * unclickable for users with read-only access to SecureArea.
 */
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public class AddressGrid : ComponentBase
{
    [Parameter]
    public EffectiveDateCollection<Address> Addresses { get; set; }

    [Parameter]
    public SecureArea? SecureArea { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }

    [Parameter]
    public EventCallback<Address> OnDelete { get; set; }

    [Inject]
    IStateService StateService { get; set; }

    /// <summary>
    /// Filled by the component reference capture at the end of BuildRenderTree.
    /// </summary>
    TelerikGrid<Address> addressGrid;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Sequence numbers in this method are fixed constants Blazor uses to diff render trees;
        // keep each unique and unchanged when editing instead of renumbering them by position.
        __builder.OpenComponent<TelerikGrid<Address>>(0);
        __builder.AddComponentParameter(1, "Size", "ThemeConstants.Grid.Size.Small");
        __builder.AddComponentParameter(2, "Data", Addresses);
        __builder.AddComponentParameter(3, "OnRowClick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClick));
        __builder.AddComponentParameter(4, "OnDelete", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
        __builder.AddComponentParameter(5, "Sortable", false);
        __builder.AddComponentParameter(6, "Class", "no-scroll");
        __builder.AddComponentParameter(7, "Groupable", false);
        // Sortable and Groupable are off, so the grouping and sort set in OnGridStateInitHandler
        // are the ones the user sees.
        __builder.AddComponentParameter(8, "OnStateInit", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<GridStateEventArgs<Address>>(this, (args) => { OnGridStateInitHandler(args); }));
        __builder.AddComponentParameter(9, "OnRowRender", new Action<GridRowRenderEventArgs>(RenderAddressRow));
        __builder.AddAttribute(10, "GridColumns", (RenderFragment)((__builder2) => {
            // The hidden column gives the grid an EffectiveDateStatus field to group by; its group
            // header prints only the raw status value.
            __builder2.OpenComponent<GridColumn>(11);
            __builder2.AddComponentParameter(12, "Field", "EffectiveDateStatus");
            __builder2.AddComponentParameter(13, "Visible", false);
            __builder2.AddAttribute(14, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)((context) => (__builder3) => {
                __builder3.AddContent(15, context.Value);
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(16, "\n        ");
            __builder2.OpenComponent<GridColumn>(17);
            __builder2.AddComponentParameter(18, "Title", Title);
            // The template receives each row's data item as object, so it is cast back to Address
            // before use.
            __builder2.AddAttribute(19, "Template", (RenderFragment<object>)((context) => (__builder3) => {
                var a = (Address)context;

                // Renders four lines: two street lines, then "City, State Zip" with Zip passed
                // through FormatAsZip, then the county with " County" appended.
                __builder3.OpenElement(20, "div");
                __builder3.AddContent(21, a.Address1);
                __builder3.CloseElement();
                __builder3.AddMarkupContent(22, "\n                    ");
                __builder3.OpenElement(23, "div");
                __builder3.AddContent(24, a.Address2);
                __builder3.CloseElement();
                __builder3.AddMarkupContent(25, "\n                    ");
                __builder3.OpenElement(26, "div");
                __builder3.AddContent(27, a.City);
                __builder3.AddContent(28, ", ");
                __builder3.AddContent(29, a.State);
                __builder3.AddContent(30, " ");
                __builder3.AddContent(31, a.Zip.FormatAsZip());
                __builder3.CloseElement();
                __builder3.AddMarkupContent(32, "\n                    ");
                __builder3.OpenElement(33, "div");
                __builder3.AddContent(34, a.County + " County");
                __builder3.CloseElement();
            }));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(35, "\n        ");
            __builder2.OpenComponent<GridColumn>(36);
            __builder2.AddComponentParameter(37, "Field", "EffectiveDate");
            __builder2.AddComponentParameter(38, "Title", "Effective");
            __builder2.AddComponentParameter(39, "Width", "130px");
            __builder2.AddComponentParameter(40, "DisplayFormat", "{0:MM/dd/yyyy}");
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(41, "\n        ");
            __builder2.OpenComponent<GridCommandColumn>(42);
            __builder2.AddComponentParameter(43, "Width", "60px");
            // The command column content is built per row, so the permission check runs for each
            // row on every render.
            __builder2.AddAttribute(44, "ChildContent", (RenderFragment<object>)((context) => (__builder3) => {
                if (SecureArea == null || StateService.HasPermission((SecureArea)SecureArea, AccessLevel.ReadWrite)) {
                    __builder3.OpenComponent<GridCommandButton>(45);
                    __builder3.AddComponentParameter(46, "Command", "Delete");
                    __builder3.AddComponentParameter(47, "Icon", Telerik.SvgIcons.SvgIcon.Trash);
                    __builder3.CloseComponent();
                }
            }));
            __builder2.CloseComponent();
        }));
        __builder.AddComponentReferenceCapture(48, (__value) => { addressGrid = (TelerikGrid<Address>)__value; });
        __builder.CloseComponent();
    }

    /// <summary>
    /// Groups on EffectiveDateStatus, typed as string, and sorts by EffectiveDate descending, so
    /// the newest address comes first within each status group.
    /// </summary>
    private void OnGridStateInitHandler(GridStateEventArgs<Address> args)
    {
        args.GridState = new GridState<Address>()
        {
            GroupDescriptors = new List<GroupDescriptor>()
            {
                new GroupDescriptor()
                {
                    Member = "EffectiveDateStatus",
                    MemberType = typeof(string)
                }
            },

            SortDescriptors = new List<SortDescriptor>()
            {
                new SortDescriptor()
                {
                    Member = "EffectiveDate",
                    SortDirection = ListSortDirection.Descending
                }
            }
        };
    }

    /// <summary>
    /// Removes the clicked item from Addresses first, then passes the same Address to the parent;
    /// the OnDelete task is started but not awaited.
    /// </summary>
    private void DeleteHandler(GridCommandEventArgs args)
    {
        var a = (Address)args.Item;
        Addresses.Remove(a);
        OnDelete.InvokeAsync(a);
    }

    /// <summary>
    /// Runs for each row as it renders; adds the unclickable-row CSS class only when a SecureArea
    /// is set and HasPermission returns true for ReadOnly. Otherwise rows keep their default class.
    /// </summary>
    private void RenderAddressRow(GridRowRenderEventArgs args)
    {
        if (SecureArea != null)
            if (StateService.HasPermission((SecureArea)SecureArea, AccessLevel.ReadOnly))
            {
                args.Class = "unclickable-row";
            }
    }
}
