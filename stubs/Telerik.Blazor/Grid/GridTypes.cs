// Stand-in for Telerik UI for Blazor (not served by NuGet): the grid's enums, event arguments, template contexts
// and state (a first enum member that no caller names is the default the grid needs).
using Telerik.DataSource;

namespace Telerik.Blazor
{
    /// <summary>
    /// These enums carry only the members listed. Telerik's ColumnTextAlign also has Left,
    /// GridEditMode has Popup, GridFilterMode has FilterMenu, GridSelectionMode has Multiple, and
    /// GridAggregateType has Count, Average, Min and Max.
    /// </summary>
    public enum ColumnTextAlign { Center, Right }
    public enum GridAggregateType { Sum }
    public enum GridColumnUnitType { Pixel }
    public enum GridEditMode { None, Incell, Inline }
    public enum GridFilterMode { None, FilterRow }
    public enum GridSelectionMode { None, Single }
    public enum SortMode { Single, Multiple }
}

namespace Telerik.Blazor.Components
{
    public class GridReadEventArgs
    {
        public DataSourceRequest Request { get; internal set; }
        public System.Collections.IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    public class GridRowClickEventArgs { public object Item { get; internal set; } }

    public class GridCommandEventArgs { public object Item { get; internal set; } }

    public class GridRowRenderEventArgs
    {
        public object Item { get; internal set; }
        public string Class { get; set; }
    }

    public class GridCellRenderEventArgs
    {
        public object Item { get; internal set; }
        public string Class { get; set; }
    }

    public class FooterTemplateContext { public decimal? Sum { get; internal set; } }

    public class GridGroupHeaderTemplateContext { public object Value { get; internal set; } }

    public class GridStateEventArgs<TItem> { public GridState<TItem> GridState { get; set; } }

    public class GridState<TItem>
    {
        public ICollection<SortDescriptor> SortDescriptors { get; set; } = new List<SortDescriptor>();
        public ICollection<GroupDescriptor> GroupDescriptors { get; set; } = new List<GroupDescriptor>();
        public ICollection<TItem> ExpandedItems { get; set; } = new List<TItem>();
        public TItem EditItem { get; set; }
        public TItem OriginalEditItem { get; set; }
    }
}
