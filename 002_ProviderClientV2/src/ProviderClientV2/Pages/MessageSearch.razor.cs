/*
 * Page at /messagesearch that shows the message search grid for the current user held in the
 * shared state service, rendering nothing while no user is set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Garmelin.Models;
using System.Net.Http.Json;
using System.Text.Json;
using Garmelin.Services;
using Garmelin.Components;

namespace Garmelin.ProviderClientV2.Pages
{
    [Route("/messagesearch")]
    [Authorize(Policy = "ProviderPortalUser")]
    public class MessageSearch : ProviderBaseComponent
    {
        [Inject] private IProviderAuthenticationService ProviderAuthenticationService { get; set; }
        /// <summary>
        /// A direct cast: null passes through, but a current user of another type throws
        /// InvalidCastException at render.
        /// </summary>
        private MessageUser CurrentUser => (MessageUser)StateService.CurrentUser;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (CurrentUser != null)
            {
                builder.OpenComponent<MessageSearchGrid>(0);
                builder.AddAttribute(1, "CurrentUser", CurrentUser);
                builder.CloseComponent();
            }
        }

        public override async Task Refresh()
        {
        }
    }
}
