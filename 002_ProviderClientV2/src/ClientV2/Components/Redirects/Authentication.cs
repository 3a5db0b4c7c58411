/*
 * Routes each /authentication/{action} URL to RemoteAuthenticatorView, passing the action segment
 * through so it runs that sign-in or sign-out step.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize("ProviderPortalUser")]
    [AllowAnonymous]
    [Route("/authentication/{action}")]
    public class Authentication : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RemoteAuthenticatorView>(0);
            builder.AddComponentParameter(1, "Action", Action);
            builder.CloseComponent();
        }

        [Parameter] public string Action { get; set; }
    }
}
