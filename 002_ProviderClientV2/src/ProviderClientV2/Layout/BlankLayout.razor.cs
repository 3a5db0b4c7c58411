/*
 * Layout that renders the page body with no surrounding chrome, and first loads the user's
 * security state once: if the state service reports it isn't loaded, it initializes the
 * authentication service, copies its user into the state service, then initializes the state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Services;

namespace Garmelin.ProviderClientV2.Layout
{
    [Authorize(Policy = "ProviderPortalUser")]
    public class BlankLayout : LayoutComponentBase
    {
        [Inject] IStateService StateService { get; set; }
        [Inject] IProviderAuthenticationService ProviderAuthenticationService { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddContent(0, Body);
        }

        protected override async Task OnInitializedAsync()
        {
            if (!StateService.SecurityIsLoaded())
            {
                await ProviderAuthenticationService.Initialize();
                StateService.CurrentUser = ProviderAuthenticationService.User;
                await StateService.InitAsync();
            }
            await base.OnInitializedAsync();
        }
    }
}
