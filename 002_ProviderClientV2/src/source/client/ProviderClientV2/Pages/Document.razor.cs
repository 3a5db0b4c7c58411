/*
 * Renders a provider document grid for the signed-in user's primary billing provider. On
 * initialization it copies the current user from the state service, fetches that provider through
 * the API service, and only then marks the page initialized. If the user has no primary billing
 * provider, it navigates to the root instead of loading. Refresh repeats the user lookup and
 * provider load without touching the initialized flag.
 */
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize("ProviderPortalUser")]
    [Route("/document")]
    public partial class Document : ProviderBaseComponent
    {
        /// <summary>
        /// Filled by LoadProvider from the API, and null until that call returns.
        /// </summary>
        private BillingProvider billingProvider;
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private IApiService ApiService { get; set; }
        [Inject]
        private IStateService StateService { get; set; }
        [CascadingParameter]
        AuthenticatedProviderUser CurrentUser { get; set; }
        /// <summary>
        /// Set only after the first LoadProvider completes, so the grid does not render before a
        /// provider fetch has been attempted.
        /// </summary>
        private bool pageInitialized = false;
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            // Both conditions must hold, so nothing renders until security is loaded and
            // initialization has finished.
            if (StateService.SecurityIsLoaded() && pageInitialized)
            {
                {
                    __builder.OpenComponent<global::Garmelin.Components.ProviderDocumentGrid>(0);
                    __builder.AddComponentParameter(1, "ShowHeading", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck(true));
                    __builder.AddComponentParameter(2, "BillingProvider", (object)Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Garmelin.Models.BillingProvider>(this.billingProvider));
                    __builder.CloseComponent();
                }
            }
        }

        protected override async Task OnInitializedAsync()
        {
            CurrentUser = StateService.CurrentUser;
            await LoadProvider();
            pageInitialized = true;
        }
        private async Task LoadProvider()
        {
            // A null user or a null primary billing provider both redirect to "/", and
            // billingProvider keeps whatever value it had before.
            if (CurrentUser?.PrimaryBillingProvider != null)
            {
                this.billingProvider = await ApiService.GetAsync<BillingProvider>(CurrentUser.PrimaryBillingProvider.Id);
            }
            else
            {
                Navigation.NavigateTo("/");
            }
        }
        public override async Task Refresh()
        {
            CurrentUser = StateService.CurrentUser;
            await LoadProvider();
        }
    }
}
