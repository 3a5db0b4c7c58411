/*
 * Shows a grid of authorizations for the billing provider selected in shared state, loading them
 * through the API service on initialization and on each Refresh. Clicking a row stores it as the
 * selected record and opens a window. Printing builds a print route from that selected record and
 * opens it through JavaScript, so a row must be clicked before printing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Microsoft.Extensions.Configuration;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public partial class AuthProviderGrid : ProviderBaseComponent
    {
        /// <summary>
        /// Starts empty so the grid has something to bind before the first load finishes.
        /// </summary>
        private IEnumerable<AuthorizationProviderModel> authorizations = Array.Empty<AuthorizationProviderModel>();
        private AuthenticatedProviderUser currentUser;
        private bool windowVisible = false;
        private AuthorizationProviderModel selectedAuth;

        [Inject] private IConfiguration Configuration { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IApiService ApiService { get; set; }
        [Inject] private IProviderAuthenticationService ProviderAuthenticationService { get; set; }

        [Parameter]
        public bool ShowHeader { get; set; } = true;

        protected override async Task OnInitializedAsync()
        {
            currentUser = StateService.CurrentUser;
            await LoadAuthorizations();
            await base.OnInitializedAsync();
        }

        public override async Task Refresh()
        {
            currentUser = StateService.CurrentUser;
            await LoadAuthorizations();
        }

        private async Task LoadAuthorizations()
        {
            var authList =
                        await ApiService.GetListAsync<Authorization,
                                AuthorizationProviderModel>(
                                new Dictionary<string, object>
                                {
                                    { "billingProviderId", StateService.SelectedBillingProvider.Id }
                                },
                                "GetAll");
            authorizations = authList;
            // Requests a re-render so the grid shows the new list, including when the load runs
            // through Refresh.
            StateHasChanged();
        }

        private void CloseWindow()
        {
            windowVisible = false;
        }

        private async Task PrintSelectedServiceAuthorization()
        {
            // Category authorizations map to categoryauthorization and every other type maps to
            // serviceauthorization; for example, a service record with id 42 opens
            // print?Type=serviceauthorization&Id=42.
            var type =
                selectedAuth.AuthorizationType == AuthorizationType.Category ? "categoryauthorization" : "serviceauthorization";
            await JsRuntime.InvokeVoidAsync("blazorOpen",
                "print?Type=" + type + "&Id=" + selectedAuth.AuthorizationId);
        }

        private void SelectAuthorization(GridRowClickEventArgs args)
        {
            // The cast requires the grid to be bound to AuthorizationProviderModel items.
            selectedAuth = (AuthorizationProviderModel)args.Item;
            windowVisible = true;
        }
    }
}
