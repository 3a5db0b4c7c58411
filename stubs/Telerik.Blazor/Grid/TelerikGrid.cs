// Stand-in for Telerik UI for Blazor (not served by NuGet): TelerikGrid<TItem>, a plain HTML table over Data (filtered,
// sorted, grouped and paged here) or OnRead (the handler gets a DataSourceRequest and returns one page), with a
// toolbar, search box, filter row, pager, footer aggregates, command buttons, inline and in-cell editing, state.
using System.Collections.Specialized;
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components.Common.Grid;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class TelerikGrid<TItem> : ComponentBase, IGridHost, IDisposable
    {
        /// <summary>
        /// Groupable, Navigable, Resizable and UnitType are accepted but never read in this stub.
        /// Telerik shows a drag-to-group panel for Groupable, keyboard cell navigation for
        /// Navigable and draggable column borders for Resizable; this stub renders none of these.
        /// </summary>
        [Parameter] public bool AutoGenerateColumns { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool ConfirmDelete { get; set; }
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public GridEditMode EditMode { get; set; }
        [Parameter] public bool EnableLoaderContainer { get; set; } = true;
        [Parameter] public GridFilterMode FilterMode { get; set; }
        [Parameter] public RenderFragment GridAggregates { get; set; }
        [Parameter] public RenderFragment GridColumns { get; set; }
        [Parameter] public RenderFragment GridSettings { get; set; }
        [Parameter] public RenderFragment GridToolBarTemplate { get; set; }
        [Parameter] public bool Groupable { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public bool Navigable { get; set; }
        [Parameter] public EventCallback<GridCommandEventArgs> OnCreate { get; set; }
        [Parameter] public EventCallback<GridCommandEventArgs> OnDelete { get; set; }
        [Parameter] public EventCallback<GridReadEventArgs> OnRead { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }
        [Parameter] public Action<GridRowRenderEventArgs> OnRowRender { get; set; }
        [Parameter] public EventCallback<GridStateEventArgs<TItem>> OnStateInit { get; set; }
        [Parameter] public EventCallback<GridCommandEventArgs> OnUpdate { get; set; }
        [Parameter] public int Page { get; set; } = 1;
        [Parameter] public bool Pageable { get; set; }
        [Parameter] public EventCallback<int> PageChanged { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public GridSelectionMode SelectionMode { get; set; }
        [Parameter] public string Size { get; set; }
        [Parameter] public bool Sortable { get; set; }
        [Parameter] public SortMode SortMode { get; set; }
        [Parameter] public GridColumnUnitType UnitType { get; set; }
        [Parameter] public string Width { get; set; }

        readonly List<object> parts = new();
        List<GridColumn> autoColumns;
        List<SortDescriptor> sorts = new();
        List<GroupDescriptor> groups = new();
        List<TItem> expanded = new();
        readonly Dictionary<GridColumn, string> rowFilters = new();
        /// <summary>
        /// Selection lives only in this set, and this stub has no SelectedItems or
        /// SelectedItemsChanged parameter to read or bind it. Telerik exposes both.
        /// </summary>
        readonly HashSet<object> selected = new(ReferenceEqualityComparer.Instance);
        string search = "";
        int page = 1, lastPageParam = int.MinValue, version, readSeq, focusVersion;
        bool initialized, loading, editing, isNew, committing, focusEditor, editorRendered, disposed;
        TItem editItem, originalItem;
        GridColumn editColumn;
        object pendingDelete;
        List<TItem> readData = new();
        int readTotal;
        INotifyCollectionChanged observed;
        ElementReference editorRef;

        // The page shown (1-based); callers reset it before Rebind().
        public int CurrentPage { get => page; set => page = Math.Max(1, value); }

        public void Rebind()
        {
            if (OnRead.HasDelegate) _ = InvokeAsync(ReadAsync);
            else _ = InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// The state here holds only sorts, groups, expanded items and the edit item. Telerik's
        /// GridState also carries the page, filter descriptors, search filter, column states and
        /// selected items, so this stub neither saves nor restores those.
        /// </summary>
        public GridState<TItem> GetState() => new()
        {
            SortDescriptors = sorts.ToList(),
            GroupDescriptors = groups.ToList(),
            ExpandedItems = expanded.ToList(),
            EditItem = editing ? editItem : default,
            OriginalEditItem = editing ? originalItem : default,
        };

        public async Task SetStateAsync(GridState<TItem> state)
        {
            ApplyState(state);
            if (OnRead.HasDelegate) await ReadAsync();
            StateHasChanged();
        }

        void ApplyState(GridState<TItem> state)
        {
            sorts = state?.SortDescriptors?.ToList() ?? new();
            groups = state?.GroupDescriptors?.ToList() ?? new();
            expanded = state?.ExpandedItems?.ToList() ?? new();
            if (state == null || state.EditItem == null) ClearEdit();
            else if (!ReferenceEquals(state.EditItem, editItem)) { editing = true; isNew = false; editItem = state.EditItem; originalItem = state.OriginalEditItem; }
        }

        public override Task SetParametersAsync(ParameterView parameters)
        {
            version++;
            return base.SetParametersAsync(parameters);
        }

        protected override async Task OnParametersSetAsync()
        {
            if (!ReferenceEquals(observed, Data))
            {
                if (observed != null) observed.CollectionChanged -= DataChanged;
                observed = Data as INotifyCollectionChanged;
                if (observed != null) observed.CollectionChanged += DataChanged;
            }
            var read = false;
            if (Page != lastPageParam)
            {
                lastPageParam = Page;
                if (Math.Max(1, Page) != page) { page = Math.Max(1, Page); read = true; }
            }
            if (!initialized)
            {
                initialized = true;
                read = true;
                if (OnStateInit.HasDelegate)
                {
                    var args = new GridStateEventArgs<TItem> { GridState = GetState() };
                    await OnStateInit.InvokeAsync(args);
                    ApplyState(args.GridState);
                }
            }
            if (read && OnRead.HasDelegate) await ReadAsync();
        }

        void DataChanged(object sender, NotifyCollectionChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (!focusEditor || !editorRendered) return;
            focusEditor = false;
            try { await editorRef.FocusAsync(); } catch (Exception) { /* no browser focus available */ }
        }

        async Task ReadAsync()
        {
            var seq = ++readSeq;
            loading = true;
            var args = new GridReadEventArgs
            {
                Request = new DataSourceRequest { Page = page, PageSize = Pageable ? PageSize : 0, Sorts = sorts.ToList(), Filters = Filters() }
            };
            await OnRead.InvokeAsync(args);
            if (seq != readSeq) return;
            loading = false;
            readData = args.Data?.Cast<TItem>().ToList() ?? new();
            readTotal = args.Total;
            StateHasChanged();
        }

        // ---- columns and filters ----

        List<object> Columns()
        {
            var list = new List<object>();
            if (AutoGenerateColumns && !parts.Any(p => p is GridAutoGeneratedColumns)) list.AddRange(AutoColumns());
            foreach (var p in parts)
                if (p is GridAutoGeneratedColumns) list.AddRange(AutoColumns());
                else if (p is GridColumn || p is GridCommandColumn) list.Add(p);
            return list;
        }

#pragma warning disable BL0005 // generated columns are plain descriptions, never rendered as components
        List<GridColumn> AutoColumns() => autoColumns ??= typeof(TItem).GetProperties()
            .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && GridData.IsSimple(p.PropertyType))
            .Where(p => p.GetCustomAttributes(typeof(System.ComponentModel.DataAnnotations.DisplayAttribute), true).OfType<System.ComponentModel.DataAnnotations.DisplayAttribute>().FirstOrDefault()?.GetAutoGenerateField() != false)
            .Select(p => new GridColumn { Field = p.Name, Editable = p.SetMethod?.IsPublic == true }).ToList();
#pragma warning restore BL0005

        static bool Shown(object c) => (c is GridColumn g ? g.Visible : ((GridCommandColumn)c).Visible) != false;

        bool CanEdit(GridColumn c) => c.Editable && (c.EditorTemplate != null || GridData.PathProp(typeof(TItem), c.Field)?.CanWrite == true);

        List<IFilterDescriptor> Filters()
        {
            var list = new List<IFilterDescriptor>();
            foreach (var (c, text) in rowFilters)
                if (!string.IsNullOrEmpty(text)) list.Add(new FilterDescriptor { Member = c.Field, Value = text });
            if (!string.IsNullOrEmpty(search))
            {
                var any = new CompositeFilterDescriptor();
                foreach (var c in Columns().Where(Shown).OfType<GridColumn>())
                    if (GridData.PathProp(typeof(TItem), c.Field)?.PropertyType == typeof(string))
                        any.FilterDescriptors.Add(new FilterDescriptor { Member = c.Field, Value = search });
                if (any.FilterDescriptors.Count > 0) list.Add(any);
            }
            return list;
        }

        IEnumerable<(string, bool)> SortKeys(bool withSorts) =>
            groups.Select(g => (g.Member, false)).Concat(withSorts ? sorts.Select(s => (s.Member, s.SortDirection == ListSortDirection.Descending)) : Enumerable.Empty<(string, bool)>());

        // ---- IGridHost ----

        void IGridHost.Register(object part) { parts.Add(part); StateHasChanged(); }
        void IGridHost.Unregister(object part) { if (parts.Remove(part) && !disposed) StateHasChanged(); }
        void IGridHost.PartChanged() => StateHasChanged();
        string IGridHost.SearchText => search;
        bool IGridHost.InEdit(object row) => EditMode == GridEditMode.Inline && editing && (ReferenceEquals(row, originalItem) || isNew && ReferenceEquals(row, editItem));
        object IGridHost.CommandItem(object row) => ((IGridHost)this).InEdit(row) ? editItem : row;

        async Task IGridHost.Search(string text)
        {
            search = text ?? "";
            await Refilter();
        }

        async Task IGridHost.Command(string command, object row)
        {
            switch (command)
            {
                case "Add":
                    ClearEdit();
                    // Activator.CreateInstance throws for a TItem without a public parameterless
                    // constructor. Telerik lets an OnModelInit handler supply the new item, a
                    // parameter this stub lacks.
                    editItem = Activator.CreateInstance<TItem>();
                    editing = isNew = true;
                    break;
                // Telerik raises OnEdit here, and also for an in-cell click, and a cancelled
                // OnEdit keeps the row read-only. This stub has no OnEdit and always edits a
                // clone.
                case "Edit" when row is TItem item:
                    ClearEdit();
                    originalItem = item;
                    editItem = GridData.Clone(item);
                    editing = true;
                    break;
                case "Save" when editing:
                    var edited = editItem;
                    // Telerik validates the edited item against its data annotations and keeps the
                    // row in edit while it is invalid. This stub calls OnCreate or OnUpdate with
                    // no validation at all.
                    await (isNew ? OnCreate : OnUpdate).InvokeAsync(new GridCommandEventArgs { Item = edited });
                    // Telerik's GridCommandEventArgs has IsCancelled to keep the row in edit after
                    // the handler. Here edit mode survives only if editItem was replaced while the
                    // handler ran, for instance through SetStateAsync.
                    if (ReferenceEquals(edited, editItem)) ClearEdit();
                    if (OnRead.HasDelegate) await ReadAsync();
                    break;
                // Cancel only drops the copy. Telerik also raises OnCancel, which this stub has no
                // parameter for.
                case "Cancel":
                    ClearEdit();
                    break;
                case "Delete" when row != null:
                    if (ConfirmDelete) pendingDelete = row;
                    else await Delete(row);
                    break;
                default:
                    return;
            }
            StateHasChanged();
        }

        async Task Delete(object row)
        {
            pendingDelete = null;
            await OnDelete.InvokeAsync(new GridCommandEventArgs { Item = row });
            if (editing && ReferenceEquals(row, originalItem)) ClearEdit();
            if (OnRead.HasDelegate) await ReadAsync();
        }

        void ClearEdit()
        {
            editing = isNew = false;
            editItem = originalItem = default;
            editColumn = null;
        }

        // ---- user actions ----

        async Task Refilter()
        {
            if (page != 1) { page = 1; await PageChanged.InvokeAsync(1); }
            if (OnRead.HasDelegate) await ReadAsync();
            StateHasChanged();
        }

        async Task GoToPage(int p, int pages)
        {
            if (p < 1 || p > pages || p == page) return;
            page = p;
            await PageChanged.InvokeAsync(p);
            if (OnRead.HasDelegate) await ReadAsync();
        }

        async Task SortBy(GridColumn c)
        {
            var i = sorts.FindIndex(s => s.Member == c.Field);
            var current = i < 0 ? null : sorts[i];
            if (SortMode == SortMode.Single) { sorts.Clear(); if (current != null) sorts.Add(current); i = current == null ? -1 : 0; }
            if (current == null) sorts.Add(new SortDescriptor(c.Field, ListSortDirection.Ascending));
            else if (current.SortDirection == ListSortDirection.Ascending) sorts[i] = new SortDescriptor(c.Field, ListSortDirection.Descending);
            else sorts.RemoveAt(i);
            if (OnRead.HasDelegate) await ReadAsync();
        }

        async Task RowClicked(TItem item)
        {
            if (SelectionMode == GridSelectionMode.Single)
            {
                var was = selected.Contains(item);
                selected.Clear();
                if (!was) selected.Add(item);
            }
            var args = new GridRowClickEventArgs { Item = item };
            await OnRowClick.InvokeAsync(args);
        }

        async Task CellClicked(TItem item, GridColumn c)
        {
            if (editing && ReferenceEquals(item, originalItem) && c == editColumn) return;
            if (editing) await CommitIncell();
            originalItem = item;
            editItem = GridData.Clone(item);
            editColumn = c;
            editing = true;
            focusEditor = true;
        }

        // In-cell editing ends when focus leaves the edited cell (or another cell is clicked): OnUpdate gets the edited copy.
        async Task CommitIncell()
        {
            if (!editing || committing) return;
            committing = true;
            var edited = editItem;
            try { await OnUpdate.InvokeAsync(new GridCommandEventArgs { Item = edited }); }
            finally { committing = false; }
            if (editing && ReferenceEquals(edited, editItem)) ClearEdit();
            if (OnRead.HasDelegate) await ReadAsync();
        }

        void EditFocusOut()
        {
            var v = ++focusVersion;
            var edited = editItem;
            _ = InvokeAsync(async () =>
            {
                await Task.Delay(200);
                if (v != focusVersion || !editing || !ReferenceEquals(edited, editItem)) return;
                await CommitIncell();
                StateHasChanged();
            });
        }

        void SetEditValue(GridColumn c, object raw)
        {
            var p = GridData.PathProp(typeof(TItem), c.Field);
            if (p != null && GridData.TryParse(raw, p.PropertyType, out var value)) GridData.Set(editItem, c.Field, value);
        }

        // ---- rendering ----

        static string Align(ColumnTextAlign? a) => a == null ? null : "text-align:" + a.ToString().ToLowerInvariant();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            editorRendered = false;
            b.OpenElement(0, "div");
            var small = Size == ThemeConstants.Grid.Size.Small || Size?.EndsWith("Small") == true;
            b.AddAttribute(2, "class", Util.Cls("k-grid", small ? "k-grid-sm" : "k-grid-md", Class));
            // With Height set, the whole table scrolls inside this div, header included, whereas
            // Telerik keeps the header fixed above a scrolling content area.
            var style = Util.Style(Width, Height) + (Height == null ? "" : "overflow:auto;");
            if (style != "") b.AddAttribute(3, "style", style);
            b.OpenComponent<CascadingValue<IGridHost>>(4);
            b.AddComponentParameter(5, "Value", this);
            b.AddComponentParameter(6, "IsFixed", true);
            b.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderGrid);
            b.CloseComponent();
            b.CloseElement();
        }

        void RenderGrid(RenderTreeBuilder b)
        {
            b.OpenComponent<GridDeclarations>(0);
            b.AddComponentParameter(1, "Version", version);
            b.AddComponentParameter(2, "ChildContent", (RenderFragment)(d =>
            {
                d.AddContent(0, GridColumns);
                d.AddContent(1, GridAggregates);
                d.AddContent(2, GridSettings);
            }));
            b.CloseComponent();

            if (GridToolBarTemplate != null)
            {
                b.OpenElement(3, "div");
                b.AddAttribute(4, "class", "k-toolbar k-grid-toolbar");
                b.AddContent(5, GridToolBarTemplate);
                b.CloseElement();
            }

            // The rows to show: one page of the filtered, grouped and sorted Data, or the page OnRead returned.
            var pageSize = PageSize > 0 ? PageSize : 10;
            List<TItem> rows, all;
            int total;
            if (OnRead.HasDelegate)
            {
                all = readData;
                total = readTotal;
                rows = groups.Count > 0 ? GridData.Sort(readData, SortKeys(false)).ToList() : readData;
            }
            else
            {
                var filters = Filters();
                all = GridData.Sort((Data ?? Enumerable.Empty<TItem>()).Where(i => filters.All(f => GridData.Matches(i, f))), SortKeys(true)).ToList();
                total = all.Count;
                if (Pageable) page = Math.Min(page, Math.Max(1, (total + pageSize - 1) / pageSize));
                rows = Pageable ? all.Skip((page - 1) * pageSize).Take(pageSize).ToList() : all;
            }
            var columns = Columns().Where(Shown).ToList();

            b.OpenElement(10, "table");
            b.AddAttribute(11, "class", "k-grid-table k-table");
            b.OpenElement(12, "colgroup");
            foreach (var c in columns)
            {
                var w = c is GridColumn g ? g.Width ?? (g.AdditionalAttributes?.GetValueOrDefault("width") as string) : ((GridCommandColumn)c).Width;
                b.OpenElement(13, "col");
                if (w != null && w != "*") b.AddAttribute(14, "style", "width:" + Util.Size(w));
                b.CloseElement();
            }
            b.CloseElement();
            RenderHeader(b, columns);
            RenderBody(b, columns, rows);
            RenderFooter(b, columns, all);
            b.CloseElement();

            if (Pageable) RenderPager(b, total, pageSize);

            if (loading && EnableLoaderContainer)
                b.AddMarkupContent(40, "<div class=\"k-loader-container\"><span class=\"k-loader\">Loading...</span></div>");

            if (pendingDelete != null)
            {
                b.OpenElement(41, "div");
                b.AddAttribute(42, "class", "k-dialog-wrapper");
                b.AddAttribute(43, "style", "position:fixed;inset:0;background:rgba(0,0,0,.3);display:flex;align-items:center;justify-content:center;z-index:20000");
                b.OpenElement(44, "div");
                b.AddAttribute(45, "class", "k-dialog k-window");
                b.AddAttribute(46, "style", "background:#fff;padding:1em;");
                b.AddMarkupContent(47, "<div class=\"k-dialog-content\">Are you sure you want to delete this record?</div>");
                b.OpenElement(48, "div");
                b.AddAttribute(49, "class", "k-dialog-actions");
                var row = pendingDelete;
                Button(b, 50, "k-button k-primary k-grid-confirm-delete", "OK", false, () => Delete(row));
                Button(b, 51, "k-button k-grid-cancel-delete", "Cancel", false, () => { pendingDelete = null; return Task.CompletedTask; });
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
        }

        void Button(RenderTreeBuilder b, int seq, string cls, string text, bool disabled, Func<Task> click)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", cls);
            b.AddAttribute(3, "disabled", disabled);
            b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, click));
            b.AddContent(5, text);
            b.CloseElement();
            b.CloseRegion();
        }

        void RenderHeader(RenderTreeBuilder b, List<object> columns)
        {
            b.OpenElement(0, "thead");
            b.AddAttribute(1, "class", "k-grid-header");
            b.OpenElement(2, "tr");
            foreach (var col in columns)
            {
                b.OpenElement(3, "th");
                if (col is GridColumn c)
                {
                    var i = sorts.FindIndex(s => s.Member == c.Field);
                    b.AddAttribute(4, "class", Util.Cls("k-header", i >= 0 ? "k-sorted" : null));
                    if (Sortable && c.Sortable && !string.IsNullOrEmpty(c.Field))
                    {
                        b.AddAttribute(5, "style", "cursor:pointer");
                        b.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortBy(c)));
                    }
                    if (c.HeaderTemplate != null) b.AddContent(7, c.HeaderTemplate);
                    else b.AddContent(8, c.Title ?? c.Field);
                    if (i >= 0)
                    {
                        b.OpenElement(9, "span");
                        b.AddAttribute(10, "class", "k-sort-icon");
                        b.AddContent(11, (sorts[i].SortDirection == ListSortDirection.Ascending ? " \u25B2" : " \u25BC") + (sorts.Count > 1 ? (i + 1).ToString() : ""));
                        b.CloseElement();
                    }
                }
                else
                {
                    b.AddAttribute(12, "class", "k-header");
                    b.AddContent(13, ((GridCommandColumn)col).Title);
                }
                b.CloseElement();
            }
            b.CloseElement();

            if (FilterMode == GridFilterMode.FilterRow)
            {
                b.OpenElement(20, "tr");
                b.AddAttribute(21, "class", "k-filter-row");
                foreach (var col in columns)
                {
                    b.OpenElement(22, "td");
                    if (col is GridColumn c && !string.IsNullOrEmpty(c.Field))
                    {
                        // Each filter cell here is a plain text box with no operator choice.
                        // Telerik renders an editor matching the column type, such as numeric,
                        // date or checkbox, together with an operator menu and a clear button.
                        b.OpenElement(23, "input");
                        b.AddAttribute(24, "class", "k-input k-textbox");
                        b.AddAttribute(25, "value", rowFilters.GetValueOrDefault(c));
                        b.AddAttribute(26, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => { rowFilters[c] = e.Value as string; return Refilter(); }));
                        b.CloseElement();
                    }
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        void RenderBody(RenderTreeBuilder b, List<object> columns, List<TItem> rows)
        {
            b.OpenElement(0, "tbody");
            if (editing && isNew) RenderRow(b, columns, editItem, 0);
            if (rows.Count == 0 && !(editing && isNew))
            {
                b.OpenElement(1, "tr");
                b.AddAttribute(2, "class", "k-grid-norecords");
                b.OpenElement(3, "td");
                b.AddAttribute(4, "colspan", Math.Max(1, columns.Count));
                b.AddContent(5, "No records available.");
                b.CloseElement();
                b.CloseElement();
            }
            object[] previous = null;
            for (var r = 0; r < rows.Count; r++)
            {
                var item = rows[r];
                if (groups.Count > 0)
                {
                    var keys = groups.Select(g => GridData.Get(item, g.Member)).ToArray();
                    var from = previous == null ? 0 : Enumerable.Range(0, keys.Length).FirstOrDefault(l => !Equals(keys[l], previous[l]), keys.Length);
                    for (var l = from; l < keys.Length; l++) RenderGroupHeader(b, columns, l, keys[l]);
                    previous = keys;
                }
                RenderRow(b, columns, item, r);
            }
            b.CloseElement();
        }

        /// <summary>
        /// Group rows here are plain headers that cannot be collapsed, while Telerik's group
        /// headers carry an expand/collapse toggle.
        /// </summary>
        void RenderGroupHeader(RenderTreeBuilder b, List<object> columns, int level, object value)
        {
            var member = groups[level].Member;
            var column = Columns().OfType<GridColumn>().FirstOrDefault(c => c.Field == member);
            b.OpenElement(0, "tr");
            b.AddAttribute(1, "class", "k-grouping-row");
            b.OpenElement(2, "td");
            b.AddAttribute(3, "colspan", Math.Max(1, columns.Count));
            b.AddAttribute(4, "style", $"padding-left:{0.5 + level}em;font-weight:bold");
            if (column?.GroupHeaderTemplate != null) b.AddContent(5, column.GroupHeaderTemplate(new GridGroupHeaderTemplateContext { Value = value }));
            else b.AddContent(6, $"{column?.Title ?? member}: {value}");
            b.CloseElement();
            b.CloseElement();
        }

        void RenderRow(RenderTreeBuilder b, List<object> columns, TItem item, int index)
        {
            var inRow = editing && (ReferenceEquals(item, originalItem) || isNew && ReferenceEquals(item, editItem));
            var shown = inRow ? editItem : item;
            var inline = inRow && EditMode == GridEditMode.Inline;
            var rowArgs = new GridRowRenderEventArgs { Item = shown };
            OnRowRender?.Invoke(rowArgs);
            b.OpenElement(0, "tr");
            b.AddAttribute(1, "class", Util.Cls("k-master-row", index % 2 == 1 ? "k-alt" : null, selected.Contains(item) ? "k-selected" : null,
                inline ? "k-grid-edit-row" : null, rowArgs.Class));
            b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RowClicked(item)));
            foreach (var col in columns)
            {
                if (col is GridCommandColumn cmd)
                {
                    b.OpenElement(3, "td");
                    b.AddAttribute(4, "class", "k-command-cell");
                    b.OpenComponent<CascadingValue<object>>(5);
                    b.AddComponentParameter(6, "Name", GridRow.Name);
                    b.AddComponentParameter(7, "Value", item);
                    b.AddComponentParameter(8, "ChildContent", cmd.ChildContent?.Invoke(shown));
                    b.CloseComponent();
                    b.CloseElement();
                    continue;
                }
                var c = (GridColumn)col;
                var cellArgs = new GridCellRenderEventArgs { Item = shown };
                c.OnCellRender?.Invoke(cellArgs);
                var incell = EditMode == GridEditMode.Incell && CanEdit(c);
                var edit = inline && CanEdit(c) || incell && inRow && c == editColumn;
                b.OpenElement(9, "td");
                b.AddAttribute(10, "class", Util.Cls(cellArgs.Class, edit ? "k-grid-edit-cell" : null));
                b.AddAttribute(11, "style", Align(c.TextAlign));
                if (incell && !edit) b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CellClicked(item, c)));
                if (edit && !inline)
                {
                    b.AddEventStopPropagationAttribute(13, "onclick", true);
                    b.AddAttribute(14, "onfocusin", EventCallback.Factory.Create<FocusEventArgs>(this, () => focusVersion++));
                    b.AddAttribute(15, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, EditFocusOut));
                }
                if (edit)
                {
                    if (c.EditorTemplate != null) b.AddContent(16, c.EditorTemplate(editItem));
                    else RenderEditor(b, c);
                }
                else if (c.Template != null) b.AddContent(17, c.Template(shown));
                else b.AddContent(18, GridData.Format(GridData.Get(shown, c.Field), c.DisplayFormat));
                b.CloseElement();
            }
            b.CloseElement();
        }

        // An input of the field's type for columns without an EditorTemplate.
        void RenderEditor(RenderTreeBuilder b, GridColumn c)
        {
            var type = GridData.PathProp(typeof(TItem), c.Field).PropertyType;
            var t = Nullable.GetUnderlyingType(type) ?? type;
            var value = GridData.Get(editItem, c.Field);
            editorRendered = true;
            var changed = EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetEditValue(c, e.Value));
            if (t.IsEnum)
            {
                b.OpenElement(0, "select");
                b.AddAttribute(1, "class", "k-input k-dropdownlist");
                b.AddAttribute(2, "onchange", changed);
                b.AddElementReferenceCapture(3, r => editorRef = r);
                foreach (var name in Enum.GetNames(t))
                {
                    b.OpenElement(4, "option");
                    b.AddAttribute(5, "value", name);
                    b.AddAttribute(6, "selected", name == value?.ToString());
                    b.AddContent(7, name);
                    b.CloseElement();
                }
                b.CloseElement();
                return;
            }
            b.OpenElement(10, "input");
            if (t == typeof(bool))
            {
                b.AddAttribute(11, "type", "checkbox");
                b.AddAttribute(12, "checked", value is true);
            }
            else
            {
                var number = t.IsPrimitive || t == typeof(decimal);
                b.AddAttribute(13, "type", number ? "number" : t == typeof(DateTime) || t == typeof(DateOnly) ? "date" : "text");
                b.AddAttribute(14, "class", "k-input k-textbox");
                b.AddAttribute(15, "value", value is DateTime d ? d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    : value is DateOnly o ? o.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            b.AddAttribute(16, "onchange", changed);
            b.AddElementReferenceCapture(17, r => editorRef = r);
            b.CloseElement();
        }

        void RenderFooter(RenderTreeBuilder b, List<object> columns, List<TItem> all)
        {
            if (!columns.Any(c => c is GridColumn g && g.FooterTemplate != null)) return;
            b.OpenElement(0, "tfoot");
            b.AddAttribute(1, "class", "k-grid-footer");
            b.OpenElement(2, "tr");
            foreach (var col in columns)
            {
                b.OpenElement(3, "td");
                if (col is GridColumn c && c.FooterTemplate != null)
                {
                    b.AddAttribute(4, "style", Align(c.TextAlign));
                    var sum = parts.OfType<GridAggregate>().Any(a => a.Field == c.Field && a.Aggregate == GridAggregateType.Sum);
                    b.AddContent(5, c.FooterTemplate(new FooterTemplateContext { Sum = sum ? GridData.Sum(all, c.Field) : null }));
                }
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
        }

        void RenderPager(RenderTreeBuilder b, int total, int pageSize)
        {
            var pages = Math.Max(1, (total + pageSize - 1) / pageSize);
            var count = Math.Max(1, parts.OfType<GridPagerSettings>().LastOrDefault()?.ButtonCount ?? 10);
            var first = (page - 1) / count * count + 1;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-pager k-grid-pager");
            Button(b, 2, "k-button k-pager-nav k-pager-first", "\u00AB", page <= 1, () => GoToPage(1, pages));
            Button(b, 3, "k-button k-pager-nav k-pager-prev", "\u2039", page <= 1, () => GoToPage(page - 1, pages));
            for (var n = first; n < first + count && n <= pages; n++)
            {
                var p = n;
                Button(b, 4, Util.Cls("k-button k-pager-nav k-pager-number", p == page ? "k-selected" : null), p.ToString(), false, () => GoToPage(p, pages));
            }
            Button(b, 5, "k-button k-pager-nav k-pager-next", "\u203A", page >= pages, () => GoToPage(page + 1, pages));
            Button(b, 6, "k-button k-pager-nav k-pager-last", "\u00BB", page >= pages, () => GoToPage(pages, pages));
            b.OpenElement(7, "span");
            b.AddAttribute(8, "class", "k-pager-info");
            b.AddContent(9, total == 0 ? "No items to display" : $"{(page - 1) * pageSize + 1} - {Math.Min(page * pageSize, total)} of {total} items");
            b.CloseElement();
            b.CloseElement();
        }

        void IDisposable.Dispose()
        {
            disposed = true;
            if (observed != null) observed.CollectionChanged -= DataChanged;
        }
    }
}
