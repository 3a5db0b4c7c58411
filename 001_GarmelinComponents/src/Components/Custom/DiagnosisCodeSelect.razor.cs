/*
 * Shows the chosen diagnosis code as a clickable label, or as plain text when disabled, and opens
 * a modal window for picking a code from two tabs. Opening the window first loads the favourites
 * from the API and then selects the first tab. The Favorites grid gets all its rows at once and
 * pages, sorts and searches them locally. The All Codes grid asks the server for each page through
 * OnRead, passing the current search string. Clicking a row in either grid replaces DiagnosisCode,
 * closes the window and raises DiagnosisCodeChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Garmelin.Models;
using Garmelin.Models.Parameters;

namespace Garmelin.Components;

public class DiagnosisCodeSelect : ComponentBase
{
    [Inject] IApiService ApiService { get; set; }
    [Parameter] public bool Enabled { get; set; } = true;
    [Parameter] public string SelectText { get; set; } = "Select Code";
    [Parameter] public DiagnosisCodeDescription DiagnosisCode { get; set; }
    [Parameter] public EventCallback<DiagnosisCodeDescription> DiagnosisCodeChanged { get; set; }


    /// <summary>
    /// Set by the reference capture when the All Codes grid renders; OnSearchChange fires only from
    /// that grid's toolbar, so the reference exists by then.
    /// </summary>
    TelerikGrid<DiagnosisCode> allCodesGrid;
    int activeTabIndex;
    bool searchWindowVisible;
    /// <summary>
    /// These two flags drive the loader overlays: false shows the spinner and true hides it.
    /// </summary>
    bool favoritesLoadComplete = false;
    bool allCodesLoadComplete = false;
    /// <summary>
    /// Fed by LoadFavoriteDiagnosisCodes and bound as the Favorites grid's Data.
    /// </summary>
    IEnumerable<DiagnosisCode> favoriteCodes;
    /// <summary>
    /// The last committed search text; it starts null and is sent unchanged with every All Codes
    /// page request.
    /// </summary>
    string searchStringAllCodes;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Three cases: with a description the label is the formatted code, " - " and the
        // description; with only a code it is the formatted code alone; with no DiagnosisCode it
        // is SelectText.
        var displayText = DiagnosisCode != null && DiagnosisCode.Description != null
            ? DiagnosisCode.Code.FormatAsIcd10Code() + " - " + DiagnosisCode.Description
            : DiagnosisCode != null ? DiagnosisCode.Code.FormatAsIcd10Code() : SelectText;

        // When disabled, no click handler is attached, so the window below is still rendered but
        // cannot be opened from here.
        if (Enabled)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "fake-link");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSearchWindow));
            builder.AddContent(3, displayText);
            builder.CloseElement();
        }
        else
        {
            builder.AddContent(4, displayText);
        }

        builder.OpenComponent<TelerikWindow>(5);
        builder.AddComponentParameter(6, "Width", "800px");
        builder.AddComponentParameter(7, "Height", "500px");
        builder.AddComponentParameter(8, "Centered", true);
        builder.AddComponentParameter(9, "Modal", true);
        // The Close action hides the window through VisibleChanged, which keeps
        // searchWindowVisible in step.
        builder.AddComponentParameter(10, "Visible", searchWindowVisible);
        builder.AddComponentParameter(11, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => searchWindowVisible = value));
        builder.AddAttribute(12, "WindowTitle", (RenderFragment)(title =>
        {
            title.AddMarkupContent(13, "Select Diagnosis Code");
        }));
        builder.AddAttribute(14, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(15);
            actions.AddComponentParameter(16, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(17, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<TelerikTabStrip>(18);
            content.AddComponentParameter(19, "Class", "NoPad");
            // The binding is two-way, so the reset to 0 in OpenSearchWindow takes effect on the
            // next render.
            content.AddComponentParameter(20, "ActiveTabIndex", activeTabIndex);
            content.AddComponentParameter(21, "ActiveTabIndexChanged", EventCallback.Factory.Create<int>(this, value => activeTabIndex = value));
            content.AddAttribute(22, "ChildContent", (RenderFragment)(tabs =>
            {
                tabs.OpenComponent<TabStripTab>(23);
                tabs.AddComponentParameter(24, "Title", "Favorites");
                tabs.AddAttribute(25, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TelerikLoaderContainer>(26);
                    tab.AddComponentParameter(27, "OverlayThemeColor", "light");
                    tab.AddComponentParameter(28, "Visible", !favoritesLoadComplete);
                    tab.AddComponentParameter(29, "Text", (string)null);
                    tab.AddAttribute(30, "Template", (RenderFragment)(loader =>
                    {
                        loader.OpenComponent<TelerikLoader>(31);
                        loader.AddComponentParameter(32, "Type", LoaderType.InfiniteSpinner);
                        loader.AddComponentParameter(33, "Size", "lg");
                        loader.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<TelerikGrid<DiagnosisCode>>(35);
                    // Bound to Data, so this grid does paging, sorting and GridSearchBox filtering
                    // in memory over favoriteCodes.
                    tab.AddComponentParameter(36, "Data", favoriteCodes);
                    tab.AddComponentParameter(37, "Size", ThemeConstants.Grid.Size.Small);
                    tab.AddComponentParameter(38, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
                    tab.AddComponentParameter(39, "Sortable", true);
                    tab.AddComponentParameter(40, "Pageable", true);
                    tab.AddComponentParameter(41, "PageSize", 10);
                    tab.AddComponentParameter(42, "Class", "no-scroll");
                    tab.AddAttribute(43, "GridToolBarTemplate", (RenderFragment)(toolbar =>
                    {
                        toolbar.AddMarkupContent(44, "<span class=\"k-toolbar-spacer\"></span> ");
                        toolbar.OpenComponent<GridSearchBox>(45);
                        toolbar.AddComponentParameter(46, "Class", "grid-search-box");
                        toolbar.CloseComponent();
                    }));
                    tab.AddAttribute(47, "GridColumns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(48);
                        columns.AddComponentParameter(49, "Field", "Code");
                        columns.AddComponentParameter(50, "Width", "100px");
                        // The template only formats the display; the column's Field stays "Code",
                        // so sorting uses the raw code value.
                        columns.AddAttribute(51, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            cell.AddContent(52, ((DiagnosisCode)context).Code.FormatAsIcd10Code());
                        }));
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(54);
                        columns.AddComponentParameter(55, "Field", "Description");
                        columns.CloseComponent();
                    }));
                    tab.CloseComponent();
                }));
                tabs.CloseComponent();

                tabs.OpenComponent<TabStripTab>(57);
                tabs.AddComponentParameter(58, "Title", "All Codes");
                tabs.AddAttribute(59, "ChildContent", (RenderFragment)(tab =>
                {
                    tab.OpenComponent<TelerikLoaderContainer>(60);
                    tab.AddComponentParameter(61, "OverlayThemeColor", "light");
                    tab.AddComponentParameter(62, "Visible", !allCodesLoadComplete);
                    tab.AddComponentParameter(63, "Text", (string)null);
                    tab.AddAttribute(64, "Template", (RenderFragment)(loader =>
                    {
                        loader.OpenComponent<TelerikLoader>(65);
                        loader.AddComponentParameter(66, "Type", LoaderType.InfiniteSpinner);
                        loader.AddComponentParameter(67, "Size", "lg");
                        loader.CloseComponent();
                    }));
                    tab.CloseComponent();

                    tab.OpenComponent<TelerikGrid<DiagnosisCode>>(69);
                    // Using OnRead instead of Data means ReadDiagnosisCodes runs for every page
                    // change and on each Rebind.
                    tab.AddComponentParameter(70, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadDiagnosisCodes));
                    tab.AddComponentParameter(71, "Size", ThemeConstants.Grid.Size.Small);
                    tab.AddComponentParameter(72, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
                    tab.AddComponentParameter(73, "Sortable", true);
                    tab.AddComponentParameter(74, "Pageable", true);
                    tab.AddComponentParameter(75, "PageSize", 10);
                    tab.AddComponentParameter(76, "Class", "no-scroll");
                    tab.AddAttribute(77, "GridToolBarTemplate", (RenderFragment)(toolbar =>
                    {
                        toolbar.AddMarkupContent(78, "<span class=\"k-toolbar-spacer\"></span> ");
                        // A plain text box instead of GridSearchBox, because the search text must
                        // reach the server; Telerik raises OnChange on Enter or blur, not on each
                        // keystroke.
                        toolbar.OpenComponent<TelerikTextBox>(79);
                        toolbar.AddComponentParameter(80, "OnChange", EventCallback.Factory.Create<object>(this, OnSearchChange));
                        toolbar.AddComponentParameter(81, "Placeholder", "Search...");
                        toolbar.AddComponentParameter(82, "Width", "175px");
                        toolbar.AddComponentParameter(83, "Class", "garmelin-textbox");
                        toolbar.CloseComponent();
                    }));
                    tab.AddAttribute(84, "GridColumns", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(85);
                        columns.AddComponentParameter(86, "Field", "Code");
                        columns.AddComponentParameter(87, "Width", "100px");
                        columns.AddAttribute(88, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            cell.AddContent(89, ((DiagnosisCode)context).Code.FormatAsIcd10Code());
                        }));
                        columns.CloseComponent();
                        columns.OpenComponent<GridColumn>(91);
                        columns.AddComponentParameter(92, "Field", "Description");
                        columns.CloseComponent();
                    }));
                    // Stores the grid instance so OnSearchChange can reset its page and call
                    // Rebind.
                    tab.AddComponentReferenceCapture(93, value => allCodesGrid = (TelerikGrid<DiagnosisCode>)value);
                    tab.CloseComponent();
                }));
                tabs.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private async Task OpenSearchWindow()
    {
        // The favourites are reloaded on every open and awaited, so the window appears only after
        // the API call returns.
        await LoadFavoriteDiagnosisCodes();
        activeTabIndex = 0;
        searchWindowVisible = true;
    }

    private async void OnRowClickHandler(GridRowClickEventArgs args)
    {
        var code = (DiagnosisCode)args.Item;
        // Copies the row's code and description into a new DiagnosisCodeDescription, so the parent
        // gets an object separate from the grid row.
        DiagnosisCode = new DiagnosisCodeDescription { Code = code.Code, Description = code.Description };
        // The window is hidden before the parent is notified.
        searchWindowVisible = false;
        await DiagnosisCodeChanged.InvokeAsync(DiagnosisCode);
    }
    private async Task LoadFavoriteDiagnosisCodes()
    {
        favoritesLoadComplete = false;
        // Sends Current=true to the "Favorites" route; the last argument is the error message
        // handed to the API service.
        var dictionary = new Dictionary<string, object> { { "Current", "true" } };
        var diagnosisCodes = await ApiService.GetListAsync<DiagnosisCode>(dictionary, "Favorites", null, "Could not retrieve Codes.");
        favoriteCodes = diagnosisCodes;
        favoritesLoadComplete = true;
    }

    private async Task ReadDiagnosisCodes(GridReadEventArgs args)
    {
        allCodesLoadComplete = false;
        // Only the page number comes from the grid request, and the order is always by Code. Take
        // is fixed at 10 to match PageSize, so both must change together.
        var parameters = new DiagnosisCodeParameters { CurrentPage = args.Request.Page, Take = 10, Current = false, OrderBy = "Code", SearchString = searchStringAllCodes };
        var result = await ApiService.SearchPagedAsync<DiagnosisCode, DiagnosisCode>(parameters, "FullSet");
        // Total drives the pager: with a TotalCount of 47 and 10 rows per page, the grid shows 5
        // pages.
        args.Data = result.Data; args.Total = result.TotalCount;
        allCodesLoadComplete = true;
    }

    private void OnSearchChange(object userInput)
    {
        // Typing "diab" and pressing Enter stores the text and reloads from page one. Committing
        // the same text again returns early with no API call. An empty box sends "" rather than
        // null, so the first clear still triggers a reload.
        var searchString = userInput as string;
        if (searchString == searchStringAllCodes) return;
        searchStringAllCodes = searchString;
        // The page is reset before Rebind so that a new search made on page 4 does not ask for
        // page 4 of a smaller result.
        allCodesGrid.CurrentPage = 1;
        allCodesGrid.Rebind();
    }
}
