/*
 * Renders no markup; on initialization it starts the WebAssembly authentication login flow at the
 * "authentication/login" route, under the provider portal policy.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Garmelin.ProviderClientV2.Layout
{
    [Authorize(Policy = "ProviderPortalUser")]
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }
        protected override void OnInitialized()
        {
            Navigation.NavigateToLogin("authentication/login");
        }
    }
}
