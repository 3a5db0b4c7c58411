/*
 * Blazor component for authorized provider portal users that renders nothing and, as soon as it
 * initializes, sends the browser to the site root.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.SvgIcons;

namespace Garmelin.ProviderClientV2.Layout
{
    [Authorize(Policy = "ProviderPortalUser")]
    public class RedirectToIndex : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; }
        protected override void OnInitialized()
        {
            Navigation.NavigateTo("/");
        }              
    }
}
