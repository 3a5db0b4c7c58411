/*
 * Renders a filterable Telerik combo box that looks up billing providers from the API service,
 * followed by a checkbox that toggles an active-only flag. The combo box value is two-way bound
 * through BillingProviderId and BillingProviderIdChanged, and every server read goes through
 * LoadBillingProviders. The checkbox writes ActiveOnly, whose setter copies the flag into the
 * private parameters object that later reads use.
 */
using System.Linq.Expressions;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public class BillingProviderComboBox : ComponentBase
{
	[Inject] private IApiService ApiService { get; set; } = null!;
	
	private bool _activeOnly = true;
	
	[Parameter] public string BillingProviderId { get; set; } = null!;
	[Parameter] public EventCallback<string> BillingProviderIdChanged { get; set; }

	[Parameter]
	public bool ActiveOnly
	{
		get => _activeOnly;
		set
		{
			// Copies the flag into parameters only when it actually changes, so the next
			// LoadBillingProviders call sends the current value.
			if (_activeOnly != value)
			{
				_activeOnly = value;
				parameters.ActiveOnly = value;
			}
		}
	}

	private BillingProviderParameters parameters = new();

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<TelerikComboBox<BillingProviderSearchModel, string>>(0);
		builder.AddComponentParameter(1, "Value", BillingProviderId);
		builder.AddComponentParameter(2, "ValueExpression", (Expression<Func<string>>)(() => BillingProviderId));
		builder.AddComponentParameter(3, "ValueChanged", EventCallback.Factory.Create<string>(this, NotifyBillingProviderIdChanged));
		builder.AddComponentParameter(4, "Placeholder", "Any Billing Provider");
		builder.AddComponentParameter(5, "TextField", "Name");
		builder.AddComponentParameter(6, "ValueField", "Id");
		builder.AddComponentParameter(7, "Filterable", true);
		builder.AddComponentParameter(8, "Width", "350px");
		builder.AddComponentParameter(9, "Class", "garmelin-combobox");
		builder.AddComponentParameter(10, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadBillingProviders));
		builder.CloseComponent();
		builder.AddMarkupContent(11, "\n");
		builder.OpenComponent<TelerikCheckBox<bool>>(12);
		builder.AddComponentParameter(13, "Value", ActiveOnly);
		builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => { ActiveOnly = value; }));
		builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<bool>>)(() => ActiveOnly));
		builder.CloseComponent();
		builder.AddContent(16, " ");
		builder.AddMarkupContent(17, "<label for=\"checkActive\">active only</label>");
	}
	
	protected override void OnInitialized()
	{
		// The setter copies only on a change, so a parent passing the same value as the default
		// would never reach parameters; this seeds it once at startup.
		parameters.ActiveOnly = ActiveOnly;
	}

	private async Task NotifyBillingProviderIdChanged(string value)
	{
		await BillingProviderIdChanged.InvokeAsync(value);
	}

	private async Task LoadBillingProviders(ComboBoxReadEventArgs args)
	{
		// Uses the text of the first filter the combo box sends, or an empty string when there is
		// none. For example, "a" stays too short and clears the list, while "ac" triggers a
		// search.
		var value = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString() ?? "";
	    
		// If the value is empty, use the BillingProviderId.
		if (value.IsNullOrEmpty() && BillingProviderId.IsNotNullOrEmpty())
			value = BillingProviderId;
		
		// Only make a call when the length of the text is at least 2 characters long.
		if (value.IsNotNullOrEmpty() && value.Length >= 2)
		{
			// Builds a new request each time rather than reusing parameters: always page 1 of up
			// to 20 providers sorted by name, with only ActiveOnly taken from the shared object.
			var result = await ApiService.SearchPagedAsync<BillingProvider, BillingProviderSearchModel>(
				new BillingProviderParameters
				{
					SearchString = value, 
					CurrentPage = 1, 
					ActiveOnly = parameters.ActiveOnly,
					Take = 20, 
					OrderBy = "Name,asc"
				});
			args.Data = result?.Data;
		}
		else
		{
			args.Data = Enumerable.Empty<BillingProviderSearchModel>();
		}
	}
}
