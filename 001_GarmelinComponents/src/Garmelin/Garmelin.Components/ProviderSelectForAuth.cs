/*
 * Renders a provider picker: a clickable label for the current provider that opens a modal Telerik
 * window with a search box and a grid of providers for the given code range, member and benefit
 * plan. Opening the window and each committed search both call LoadProviders, which fills the
 * providers field that the grid binds to. Clicking a row copies that row's values into Provider
 * and ProviderCostPerUnit and closes the window. It then raises the cost, provider and parent
 * callbacks, in that order. The window is rendered on every pass, and only windowVisible decides
 * whether it shows.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

namespace Garmelin.Components;

public class ProviderSelectForAuth : ComponentBase
{
    /// <summary>
    /// Overwritten locally on a row click and then reported through ProviderChanged, so a parent
    /// keeps the new value only by handling that callback.
    /// </summary>
    [Parameter]
    public ProviderInfo Provider { get; set; }

    /// <summary>
    /// Supplies the procedure code, modifier and modifier group for the search and the window
    /// title. LoadProviders reads its members directly, so it must be set before the window is
    /// opened.
    /// </summary>
    [Parameter]
    public CodeRange CodeRange { get; set; }

    [Parameter]
    public string MemberId { get; set; }

    [Parameter]
    public string BenefitPlanId { get; set; }

    [Parameter]
    public EventCallback<ProviderInfo> ProviderChanged { get; set; }

    [Parameter]
    public decimal? ProviderCostPerUnit { get; set; }

    [Parameter]
    public EventCallback<decimal?> ProviderCostPerUnitChanged { get; set; }

    /// <summary>
    /// Raised with no argument after both changed callbacks have completed.
    /// </summary>
    [Parameter]
    public EventCallback ProviderChangedParentCallback { get; set; }

    [Inject]
    private IApiService ApiService { get; set; }

    /// <summary>
    /// When false, the label is plain text with no click handler, so the window cannot be opened
    /// from here.
    /// </summary>
    [Parameter]
    public bool Enabled { get; set; } = true;

    /// <summary>
    /// Bound two-way to the search text box and sent as SearchString on each load; it is null until
    /// the user types.
    /// </summary>
    private string searchString;
    /// <summary>
    /// Drives the window's Visible parameter. OpenWindow sets it true, a row click sets it false,
    /// and the window's VisibleChanged, for example from its Close action, updates it too.
    /// </summary>
    private bool windowVisible;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (Enabled)
        {
            builder.OpenElement(0, "span");
            builder.AddAttribute(1, "class", "fake-link");
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenWindow));
            // Shows "Select Provider" when no provider is set; a provider with a null Name shows
            // as empty text.
            builder.AddContent(3, Provider == null ? "Select Provider" : Provider.Name ?? "");
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(4, "span");
            // Disabled mode shows the name with the shortened id as a hover title; both are null
            // when no provider is set.
            builder.AddAttribute(5, "title", Provider?.Id.ToShortId());
            builder.AddContent(6, Provider?.Name);
            builder.CloseElement();
        }

        builder.OpenComponent<TelerikWindow>(7);
        builder.AddComponentParameter(8, "Width", "800px");
        builder.AddComponentParameter(9, "Height", "600px");
        builder.AddComponentParameter(10, "Centered", true);
        builder.AddComponentParameter(11, "Modal", true);
        builder.AddComponentParameter(12, "Visible", windowVisible);
        // Keeps windowVisible in step when the window closes itself, so the next render does not
        // reopen it.
        builder.AddComponentParameter(13, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => windowVisible = value));
        builder.AddAttribute(14, "WindowTitle", (RenderFragment)(title =>
        {
            title.AddMarkupContent(15, "Select Provider for ");
            title.AddContent(16, CodeRange?.Display);
        }));
        builder.AddAttribute(17, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(18);
            actions.AddComponentParameter(19, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(20, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenElement(21, "div");
            content.AddAttribute(22, "style", "padding-bottom: 10px;");

            content.OpenComponent<StackedField>(23);
            content.AddComponentParameter(24, "Label", "Current Provider");
            content.AddAttribute(25, "ChildContent", (RenderFragment)(field =>
            {
                field.AddContent(26, Provider?.Name ?? "None");
                field.AddMarkupContent(27, " ");
                field.AddContent(28, Provider?.Id.ToShortId() ?? "");
            }));
            content.CloseComponent();

            // Has no child content, so it serves only as a heading for the text box below.
            content.OpenComponent<StackedField>(30);
            content.AddComponentParameter(31, "Label", "Select New Provider");
            content.CloseComponent();

            content.OpenComponent<TelerikTextBox>(33);
            content.AddComponentParameter(34, "Class", "garmelin-textbox");
            // Triggers a new search when the text box raises OnChange, as opposed to firing on
            // every keystroke.
            content.AddComponentParameter(35, "OnChange", EventCallback.Factory.Create<object>(this, OnSearchChange));
            content.AddComponentParameter(36, "Placeholder", "search by name, id, etc...");
            content.AddComponentParameter(37, "Value", searchString);
            content.AddComponentParameter(38, "ValueChanged", EventCallback.Factory.Create<string>(this, value => searchString = value));
            content.AddComponentParameter(39, "ValueExpression", (Expression<Func<string>>)(() => searchString));
            content.CloseComponent();

            content.CloseElement();

            content.OpenComponent<TelerikGrid<ProviderSearchAuthModel>>(41);
            // Null until the first load completes.
            content.AddComponentParameter(42, "Data", providers);
            content.AddComponentParameter(43, "Size", ThemeConstants.Grid.Size.Small);
            // Paging is off; the list is capped instead by Take = 100 in LoadProviders.
            content.AddComponentParameter(44, "Pageable", false);
            content.AddComponentParameter(45, "Height", "450");
            content.AddComponentParameter(46, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
            content.AddComponentParameter(47, "Class", "");
            content.AddComponentParameter(48, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(49);
                columns.AddComponentParameter(50, "Field", "IdShort");
                columns.AddComponentParameter(51, "Title", "ID");
                columns.AddComponentParameter(52, "Width", "80px");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(54);
                columns.AddComponentParameter(55, "Field", "Name");
                columns.AddComponentParameter(56, "Title", "Name");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(58);
                columns.AddComponentParameter(59, "Field", "Address.SummaryDisplay");
                columns.AddComponentParameter(60, "Title", "Address");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(62);
                columns.AddComponentParameter(63, "Field", "Counties");
                columns.AddComponentParameter(64, "Title", "Covered Counties");
                // Joins the counties with commas and no spaces, for example "Adams,Brown". The
                // cell is left empty when Counties is null.
                columns.AddAttribute(65, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var prov = context as ProviderSearchAuthModel;
                    if (prov?.Counties != null)
                    {
                        cell.OpenElement(66, "span");
                        cell.AddContent(67, string.Join(",", (IEnumerable<string>)prov.Counties));
                        cell.CloseElement();
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(69);
                columns.AddComponentParameter(70, "Field", "CostPerUnit");
                columns.AddComponentParameter(71, "Title", "Contracted Rate");
                // Formats as currency with a "/unit" suffix; under a US culture, 12.5 shows as
                // $12.50/unit.
                columns.AddComponentParameter(72, "DisplayFormat", "{0:C}/unit");
                columns.AddComponentParameter(73, "Width", "200px");
                columns.CloseComponent();
            }));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    async Task OpenWindow()
    {
        // Shows the window before the search runs, so it opens at once and the grid fills in when
        // the results arrive.
        windowVisible = true;
        await LoadProviders();
    }

    async void OnRowClickHandler(GridRowClickEventArgs args)
    {
        var prov = args.Item as ProviderSearchAuthModel;

        // Copies only the row's Id and Name into a fresh ProviderInfo; the row's cost goes into
        // ProviderCostPerUnit instead.
        Provider = new() { Id = prov.Id, Name = prov.Name };
        ProviderCostPerUnit = prov.CostPerUnit;
        windowVisible = false;
        // Each callback is awaited before the next one, so the parent sees the cost, then the
        // provider, then its own callback.
        await ProviderCostPerUnitChanged.InvokeAsync(ProviderCostPerUnit);
        await ProviderChanged.InvokeAsync(Provider);
        await ProviderChangedParentCallback.InvokeAsync();
    }

    private async Task OnSearchChange()
    {
        await LoadProviders();
    }

    protected async Task LoadProviders()
    {
        // Sorts results by last name ascending and returns at most 100, using the search text
        // together with the code range, member and plan filters.
        var provs = await ApiService.SearchAsync<Provider, ProviderSearchAuthModel>(new ProviderParameters()
        {
            SearchString = searchString,
            Code = CodeRange.ProcedureCodeStart,
            Modifier = CodeRange.Modifier,
            ModifierGroup = CodeRange.ModifierGroupCode,
            MemberId = MemberId,
            BenefitPlanId = BenefitPlanId,
            OrderBy = "LastName,asc",
            Take = 100
        }, "searchForAuth");

        providers = provs;
        // Requests a render so the grid picks up the new list, including when this protected
        // method is called from outside an event handler.
        StateHasChanged();
    }

    private IEnumerable<ProviderSearchAuthModel> providers;

}
