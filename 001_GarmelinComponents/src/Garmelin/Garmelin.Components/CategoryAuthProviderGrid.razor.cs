/*
 * Fetches the authorizations for the billing provider currently selected in StateService and keeps
 * them for the grid. The same load runs on first initialization and again whenever Refresh is
 * called.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;

using Microsoft.AspNetCore.Components;

using Telerik.Blazor.Components;

namespace Garmelin.Components;

public partial class CategoryAuthProviderGrid : ProviderBaseComponent
{
    private IEnumerable<CategoryAuthorizationProviderModel> authorizations = [];
    private AuthenticatedProviderUser currentUser;

    [Inject]
    private IApiService ApiService { get; set; }

    [Parameter]
    public bool ShowHeader { get; set; } = true;

    protected override async Task OnInitializedAsync()
    {
        currentUser = StateService.CurrentUser;

        await LoadAuthorizations();
    }

    public override async Task Refresh()
    {
        // Re-reads the user so that a Refresh picks up any change in StateService since
        // initialization.
        currentUser = StateService.CurrentUser;
        await LoadAuthorizations();
    }

    private async Task LoadAuthorizations()
    {
        // The filter is the selected billing provider's Id, read fresh on every load, so a Refresh
        // after the selection changes returns that provider's list.
        var tempAuthorizations = await ApiService.GetListAsync<Authorization, CategoryAuthorizationProviderModel>(new Dictionary<string, object> { { "billingProviderId", StateService.SelectedBillingProvider.Id } });

        authorizations = tempAuthorizations;
    }
}
