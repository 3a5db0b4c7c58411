/*
 * Supplies a Telerik combo box with providers searched on the server as the user types.
 * LoadProviders takes the first filter's value as the search text. When that is empty, it falls
 * back to the last id remembered by SelectProvider, which also passes the id on through
 * ProviderSelected. Searches run only for two or more characters; shorter input yields an empty
 * list.
 */
using System.Linq;
using System.Threading.Tasks;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

public partial class ProviderComboBox
{
    private string selectedProviderId;

    [Inject]
    private IApiService ApiService { set; get; }

    [Parameter]
    public EventCallback<string> ProviderSelected { get; set; }

    private async Task SelectProvider(object selectedValue)
    {
        selectedProviderId = (string)selectedValue;
        await ProviderSelected.InvokeAsync((string)selectedValue);
    }

    private async Task LoadProviders(ComboBoxReadEventArgs args)
    {
        var searchKey = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();

        // With nothing typed, a read still searches for the current selection instead of returning
        // nothing.
        if (searchKey.IsNullOrEmpty() && selectedProviderId.IsNotNullOrEmpty())
        {
            searchKey = selectedProviderId;  
        }

        // For example, "a" gives an empty list, while "ab" fetches page 1 of up to 20 matches
        // ordered by name.
        if (searchKey.IsNotNullOrEmpty() && searchKey.Length >= 2)
        {
            var parameters = new ProviderParameters();
            parameters.SearchString = searchKey;
            parameters.CurrentPage = 1;
            parameters.Take = 20;
            parameters.OrderBy = "Name,asc";

            var retVal = await ApiService.SearchPagedAsync<Provider, ProviderSearchModel>(parameters);

            // If the service returns null, Data is set to null rather than to an empty list.
            args.Data = retVal?.Data;
        }
        else
        {
            args.Data = Enumerable.Empty<ProviderSearchModel>();
        }
    }
}
