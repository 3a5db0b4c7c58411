/*
 * Renders a Telerik grid of LivingSituation records by building the render tree in code rather
 * than markup. BuildRenderTree configures the grid and delegates its columns to BuildGridColumns,
 * which in turn uses BuildLocationCell for the main text column. OnGridStateInitHandler sets the
 * starting grouping and sort. Add and delete permissions come from the injected StateService only
 * when SecureArea is set; with no SecureArea both are allowed. A delete removes the row from the
 * bound collection before OnDelete is raised to the parent.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Models;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Garmelin.Services;

namespace Garmelin.Components;

/// <summary>
/// Represents a grid component for displaying living situations.
/// </summary>
public class LivingSituationGrid : ComponentBase
{
    [Parameter]
    public EffectiveDateCollection<LivingSituation> LivingSituations { get; set; }

    [Parameter]
    public SecureArea? SecureArea { get; set; }

    [Parameter]
    public string Title { get; set; }

    [Parameter]
    public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }

    [Parameter]
    public EventCallback<GridCommandEventArgs> OnDelete { get; set; }

    private TelerikGrid<LivingSituation> livingSituationGrid;

    /// <summary>
    /// Gets a value indicating whether the living situation data can be edited.
    /// </summary>
    private bool canEdit
    {
        get
        {
            // Permission is looked up only when a SecureArea is supplied, and here AccessLevel.Add
            // is the level that decides whether rows are editable.
            if(SecureArea.HasValue)
            {
                return StateService.HasPermission(SecureArea.Value, AccessLevel.Add);
            }
            
            // With no SecureArea there is nothing to check against, so editing is allowed.
            return true;
        }
    }

    [Inject]
    private IStateService StateService { get; set; }

    /// <summary>
    /// Renders the grid with its columns.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikGrid<LivingSituation>>(0);
        builder.AddComponentParameter(1, "Size", ThemeConstants.Grid.Size.Small);
        builder.AddComponentParameter(2, "Data", LivingSituations);
        builder.AddComponentParameter(3, "OnRowClick", EventCallback.Factory.Create(this, OnRowClick));
        builder.AddComponentParameter(4, "OnDelete", EventCallback.Factory.Create<GridCommandEventArgs>(this, DeleteHandler));
        builder.AddComponentParameter(5, "Sortable", false);
        // Without edit permission the grid gets the extra no-click class for styling. The
        // OnRowClick handler above stays wired either way.
        builder.AddComponentParameter(6, "Class", canEdit ? "no-scroll" : " no-scroll no-click");
        builder.AddComponentParameter(7, "Groupable", false);
        // The grid calls this once while it initialises its state, which is how the default
        // grouping and sort reach it.
        builder.AddComponentParameter(8, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<LivingSituation>>(this, OnGridStateInitHandler));
        builder.AddAttribute(9, "GridColumns", (RenderFragment)BuildGridColumns);
        // Keeps a reference to the rendered grid instance after each render.
        builder.AddComponentReferenceCapture(10, value => livingSituationGrid = (TelerikGrid<LivingSituation>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the columns of the living situation grid.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    private void BuildGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Field", "EffectiveDateStatus");
        // The status column is hidden but still declared, so the grid can group on it. Its group
        // header shows only the raw status value.
        builder.AddComponentParameter(2, "Visible", false);
        builder.AddAttribute(3, "GroupHeaderTemplate", (RenderFragment<GridGroupHeaderTemplateContext>)(context => headerBuilder =>
        {
            headerBuilder.AddContent(0, context.Value);
        }));
        builder.CloseComponent();

        // The sequence numbers carry on from the previous column so that every frame in this
        // builder has a distinct, fixed number for diffing.
        builder.OpenComponent<GridColumn>(4);
        builder.AddAttribute(5, "Template", (RenderFragment<object>)(context => cellBuilder =>
        {
            // Each row item is cast to LivingSituation, so the grid's Data must contain only that
            // type.
            BuildLocationCell(cellBuilder, (LivingSituation)context);
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(6);
        builder.AddComponentParameter(7, "Field", "EffectiveDate");
        builder.AddComponentParameter(8, "Title", "Effective");
        builder.AddComponentParameter(9, "Width", "130px");
        builder.AddComponentParameter(10, "DisplayFormat", "{0:MM/dd/yyyy}");
        builder.CloseComponent();

        builder.OpenComponent<GridCommandColumn>(11);
        builder.AddComponentParameter(12, "Width", "60px");
        // The delete column appears when there is no SecureArea or when the user holds Delete
        // access. This check is separate from the Add check in canEdit.
        builder.AddComponentParameter(13, "Visible", !SecureArea.HasValue || StateService.HasPermission(SecureArea.Value, AccessLevel.Delete));
        builder.AddAttribute(14, "ChildContent", (RenderFragment<object>)(context => commandBuilder =>
        {
            commandBuilder.OpenComponent<GridCommandButton>(0);
            commandBuilder.AddComponentParameter(1, "Command", "Delete");
            commandBuilder.AddComponentParameter(2, "Icon", SvgIcon.Trash);
            commandBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the location, facility and note of a living situation.
    /// </summary>
    /// <param name="builder">The render tree builder.</param>
    /// <param name="livingSituation">The living situation to render.</param>
    private static void BuildLocationCell(RenderTreeBuilder builder, LivingSituation livingSituation)
    {
        // The location name is written for every row, and a facility is appended when present. For
        // example, location "Home" with facility "North" renders as "Home - North".
        builder.AddContent(0, livingSituation.LivingSituationLocation.Name);

        if (livingSituation.Facility != null)
        {
            builder.AddContent(1, " - " + livingSituation.Facility.Name);
        }

        // The note is not printed inline. It becomes the hover title of an info icon, and the help
        // cursor hints that it can be hovered.
        if (livingSituation.Note != null)
        {
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "title", livingSituation.Note);
            builder.AddAttribute(4, "style", "cursor: help;");
            builder.OpenComponent<TelerikSvgIcon>(5);
            builder.AddComponentParameter(6, "Icon", SvgIcon.InfoCircle);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Handles the initialization of the grid state for the living situation grid.
    /// </summary>
    /// <param name="args">The grid state event arguments.</param>
    private void OnGridStateInitHandler(GridStateEventArgs<LivingSituation> args)
    {
        // Replaces the whole initial state. Rows are grouped by the EffectiveDateStatus string,
        // and within each group the latest EffectiveDate comes first.
        args.GridState = new GridState<LivingSituation>
        {
            GroupDescriptors = new List<Telerik.DataSource.GroupDescriptor>
            {
                new Telerik.DataSource.GroupDescriptor { Member = "EffectiveDateStatus", MemberType = typeof(string) }
            },
        
            SortDescriptors = new List<Telerik.DataSource.SortDescriptor>
            {
                new Telerik.DataSource.SortDescriptor { Member = "EffectiveDate", SortDirection = Telerik.DataSource.ListSortDirection.Descending }
            }
        };
    }

    private async Task DeleteHandler(GridCommandEventArgs args)
    {
        // The item is removed from the bound collection before the parent is notified, so the
        // parent's handler sees the collection without it. The parent receives the grid's original
        // event args.
        LivingSituations.Remove((LivingSituation)args.Item);

        await OnDelete.InvokeAsync(args);
    }
}
