/*
 * Shows the chosen billing provider as text and lets the user pick another from a modal window
 * holding a search box, an active-only checkbox and a paged grid. The search box, checkbox and
 * pager all write into one shared parameters object, and the grid's OnRead handler sends that
 * object to the API service as it stands. Committed search text and checkbox changes call Rebind
 * on the captured grid to force a new read. Clicking a row builds a BillingProviderInfo, closes
 * the window and notifies the parent through both callbacks.
 */
using System.Linq.Expressions;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Models;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.SvgIcons;
using Telerik.Blazor;

namespace Garmelin.Components;

public class BillingProviderSelect : ComponentBase
{
	[Inject] private NavigationManager NavManager { get; set; } = null!;
	[Inject] private IJSRuntime JsRuntime{ get; set; } = null!;
	[Inject] private IApiService ApiService { get; set; } = null!;
	
	[Parameter] public BillingProviderInfo BillingProvider { get; set; } = null!;
	[Parameter] public EventCallback<BillingProviderInfo> BillingProviderChanged { get; set; }
	/// <summary>
	/// Raised with no argument right after BillingProviderChanged, so a parent can react to a
	/// selection without binding the value.
	/// </summary>
	[Parameter] public EventCallback BillingProviderChangedParentCallback { get; set; }

	/// <summary>
	/// When false, the provider shows as plain text with no way to open the search window, but the
	/// navigation button is still rendered.
	/// </summary>
	[Parameter] public bool Enabled { get; set; } = true;
	
	/// <summary>
	/// Bound to the window's Visible parameter; set by the span click and cleared by a row
	/// selection or the window's Close action.
	/// </summary>
	private bool SearchWindowVisible;
	/// <summary>
	/// Last committed search text, kept to skip repeated OnChange events that carry the same text.
	/// </summary>
	private string? previousSearchString;
	/// <summary>
	/// Shared by the textbox, checkbox, pager and LoadProviders, so each read sends whatever those
	/// controls last wrote; Take also sets the grid's page size.
	/// </summary>
	private BillingProviderParameters parameters = new() { Take = 10, ActiveOnly = true};

	/// <summary>
	/// Set by the reference capture inside the window content, so it stays null until the grid has
	/// rendered; callers guard with ?.
	/// </summary>
	private TelerikGrid<BillingProviderSearchModel>? billingProviderGrid;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// Shows the name followed by the shortened Id in parentheses, or a prompt when no provider
		// is set.
		var displayText = BillingProvider != null
			? BillingProvider.Name + " (" + BillingProvider.Id.ToShortId() + ")"
			: "Select Billing Provider";

		// The two branches use distinct sequence numbers, so Blazor's diffing treats enabled and
		// disabled markup as different frames when Enabled flips.
		if (Enabled)
		{
			builder.OpenElement(0, "span");
			builder.AddAttribute(1, "class", "fake-link");
			builder.AddAttribute<MouseEventArgs>(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenSearchWindow));
			builder.AddContent(3, displayText);
			builder.CloseElement();
			// The navigation button is added only once a provider exists, since the detail path
			// needs its Id.
			if (BillingProvider != null)
			{
				builder.OpenComponent<TelerikButton>(4);
				builder.AddComponentParameter(5, "Icon", SvgIcon.WindowRestore);
				builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToBillingProvider));
				builder.AddComponentParameter(7, "Class", "borderless-icon-button");
				builder.CloseComponent();
			}
		}
		else
		{
			builder.AddContent(8, displayText);
			builder.OpenComponent<TelerikButton>(9);
			builder.AddComponentParameter(10, "Icon", SvgIcon.WindowRestore);
			builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToBillingProvider));
			builder.AddComponentParameter(12, "Class", "borderless-icon-button");
			builder.CloseComponent();
		}

		builder.OpenComponent<TelerikWindow>(13);
		builder.AddComponentParameter(14, "Width", "800px");
		builder.AddComponentParameter(15, "Height", "90%");
		builder.AddComponentParameter(16, "Centered", true);
		builder.AddComponentParameter(17, "Modal", true);
		builder.AddComponentParameter(18, "Visible", SearchWindowVisible);
		builder.AddComponentParameter(19, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { SearchWindowVisible = value; }));
		builder.AddAttribute(20, "WindowTitle", (RenderFragment)(titleBuilder =>
		{
			titleBuilder.AddMarkupContent(21, "\n        Select Billing Provider\n    ");
		}));
		builder.AddAttribute(22, "WindowActions", (RenderFragment)(actionsBuilder =>
		{
			actionsBuilder.OpenComponent<WindowAction>(23);
			actionsBuilder.AddComponentParameter(24, "Name", "Close");
			actionsBuilder.CloseComponent();
		}));
		builder.AddAttribute(25, "WindowContent", (RenderFragment)(contentBuilder =>
		{
			contentBuilder.OpenElement(26, "div");
			contentBuilder.AddAttribute(27, "style", "padding-bottom:10px;");
			contentBuilder.OpenComponent<TelerikTextBox>(28);
			contentBuilder.AddComponentParameter(29, "Class", "garmelin-textbox");
			// OnChange fires when the text is committed (Enter or blur), not on every keystroke,
			// while ValueChanged keeps parameters.SearchString current as the user types.
			contentBuilder.AddComponentParameter(30, "OnChange", EventCallback.Factory.Create<object>(this, OnSearchChange));
			contentBuilder.AddComponentParameter(31, "Placeholder", "search by name, id, etc...");
			contentBuilder.AddComponentParameter(32, "Width", "200px");
			contentBuilder.AddComponentParameter(33, "Value", parameters.SearchString);
			contentBuilder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { parameters.SearchString = value; }));
			contentBuilder.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => parameters.SearchString));
			contentBuilder.CloseComponent();
			contentBuilder.AddMarkupContent(36, "\n            ");
			contentBuilder.OpenComponent<TelerikCheckBox<bool>>(37);
			contentBuilder.AddComponentParameter(38, "OnChange", EventCallback.Factory.Create<object>(this, ActiveChanged));
			contentBuilder.AddComponentParameter(39, "Value", parameters.ActiveOnly);
			contentBuilder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { parameters.ActiveOnly = value; }));
			contentBuilder.AddComponentParameter(41, "ValueExpression", (Expression<Func<bool>>)(() => parameters.ActiveOnly));
			contentBuilder.CloseComponent();
			contentBuilder.AddContent(42, " ");
			contentBuilder.AddMarkupContent(43, "<label>Active?</label>");
			contentBuilder.CloseElement();
			contentBuilder.AddMarkupContent(44, "\n\n        ");
			contentBuilder.OpenComponent<TelerikGrid<BillingProviderSearchModel>>(45);
			contentBuilder.AddComponentParameter(46, "Size", ThemeConstants.Grid.Size.Small);
			contentBuilder.AddComponentParameter(47, "Sortable", false);
			contentBuilder.AddComponentParameter(48, "Pageable", true);
			contentBuilder.AddComponentParameter(49, "PageSize", parameters.Take);
			contentBuilder.AddComponentParameter(50, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowClickHandler));
			contentBuilder.AddComponentParameter(51, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, LoadProviders));
			contentBuilder.AddComponentParameter(52, "Class", "no-scroll");
			// Binds the grid's page to parameters.CurrentPage, which is the only way LoadProviders
			// learns the requested page.
			contentBuilder.AddComponentParameter(53, "Page", parameters.CurrentPage);
			contentBuilder.AddComponentParameter(54, "PageChanged", EventCallback.Factory.Create<int>(this, (int value) => { parameters.CurrentPage = value; }));
			contentBuilder.AddAttribute(55, "GridColumns", (RenderFragment)(columnsBuilder =>
			{
				columnsBuilder.OpenComponent<GridColumn>(56);
				columnsBuilder.AddComponentParameter(57, "Field", "IdShort");
				columnsBuilder.AddComponentParameter(58, "Title", "ID");
				columnsBuilder.AddComponentParameter(59, "Width", "80px");
				columnsBuilder.CloseComponent();
				columnsBuilder.AddMarkupContent(60, "\n                ");
				columnsBuilder.OpenComponent<GridColumn>(61);
				columnsBuilder.AddComponentParameter(62, "Field", "Name");
				columnsBuilder.AddComponentParameter(63, "Title", "Name");
				columnsBuilder.CloseComponent();
				columnsBuilder.AddMarkupContent(64, "\n                ");
				columnsBuilder.OpenComponent<GridColumn>(65);
				columnsBuilder.AddComponentParameter(66, "Field", "TaxId");
				columnsBuilder.AddComponentParameter(67, "Title", "TIN");
				columnsBuilder.AddComponentParameter(68, "Width", "100px");
				columnsBuilder.CloseComponent();
				columnsBuilder.AddMarkupContent(69, "\n                ");
				columnsBuilder.OpenComponent<GridColumn>(70);
				columnsBuilder.AddComponentParameter(71, "Field", "Npi");
				columnsBuilder.AddComponentParameter(72, "Title", "NPI");
				columnsBuilder.AddComponentParameter(73, "Width", "100px");
				columnsBuilder.CloseComponent();
				columnsBuilder.AddMarkupContent(74, "\n                ");
				columnsBuilder.OpenComponent<GridColumn>(75);
				columnsBuilder.AddComponentParameter(76, "Field", "Active");
				columnsBuilder.AddComponentParameter(77, "Width", "60px");
				columnsBuilder.CloseComponent();
				columnsBuilder.AddMarkupContent(78, "\n                ");
				columnsBuilder.OpenComponent<GridColumn>(79);
				columnsBuilder.AddComponentParameter(80, "Field", "ServiceLocations");
				columnsBuilder.AddComponentParameter(81, "Title", "Locations");
				columnsBuilder.AddAttribute(82, "Template", (RenderFragment<object>)(context => templateBuilder =>
				{
					// Lists each service location on its own line as its name and the first
					// summary line of its address.
					foreach (var location in ((BillingProviderSearchModel)context).ServiceLocations)
					{
						templateBuilder.OpenElement(83, "div");
						templateBuilder.AddContent(84, location.Name);
						templateBuilder.AddContent(85, " - ");
						templateBuilder.AddContent(86, location.Address.SummaryLineOne());
						templateBuilder.CloseElement();
					}
				}));
				columnsBuilder.CloseComponent();
			}));
			// Keeps the grid instance so OnSearchChange and ActiveChanged can call Rebind on it.
			contentBuilder.AddComponentReferenceCapture(87, value => billingProviderGrid = (TelerikGrid<BillingProviderSearchModel>)value);
			contentBuilder.CloseComponent();
		}));
		builder.CloseComponent();
	}
	
	private void OpenSearchWindow()
	{
		SearchWindowVisible = true;
	}
	
	/// <summary>
	/// Copies the clicked row into a new BillingProviderInfo, hides the window, then raises
	/// BillingProviderChanged with the new value followed by the argument-less parent callback.
	/// </summary>
	private async void OnRowClickHandler(GridRowClickEventArgs args)
	{
		var item = (BillingProviderSearchModel)args.Item;
		this.BillingProvider = new BillingProviderInfo
		{
			Id = item.Id,
			Name = item.Name,
			Npi = item.Npi,
			TaxId = item.TaxId,
			Taxonomy = item.Taxonomy
		};
		SearchWindowVisible = false;
		await BillingProviderChanged.InvokeAsync(BillingProvider);
		await BillingProviderChangedParentCallback.InvokeAsync();
	}

	private void OnSearchChange(object value)
	{
		var searchString = (string)value;
		// Skips reloading when the committed text equals the last one. For example, pressing Enter
		// on "ab" and then leaving the box raises OnChange twice, and only the first event
		// rebinds.
		if (searchString == previousSearchString) return;
		previousSearchString = searchString;
		// Resets to page 1 before rebinding, so a new search started from page 3 does not ask for
		// a page the smaller result set may not have.
		parameters.CurrentPage = 1;
		billingProviderGrid?.Rebind();
	}

	private void ActiveChanged()
	{
		billingProviderGrid?.Rebind();
	}

	protected async Task LoadProviders(GridReadEventArgs args)
	{
		// Sends the shared parameters as they stand and reports TotalCount as Total so the pager
		// can compute its page count; the request inside args is not read.
		var searchResults = await ApiService.SearchPagedAsync<BillingProvider, BillingProviderSearchModel>(parameters);
		args.Data = searchResults.Data;
		args.Total = searchResults.TotalCount;
	}
	
	private async Task NavigateToBillingProvider()
	{
		if (BillingProvider == null) return;
		// Calls the JavaScript function blazorOpen with a detail path built from the provider's
		// Id.
		await JsRuntime.InvokeVoidAsync("blazorOpen", $"billingproviderdetail/{BillingProvider.Id}");
	}
}
