/*
 * Renders the home page: a page title, a loader overlay, a greeting for authorized users or a
 * log-in prompt for everyone else, and inline CSS for the loader's spinner. On initialization it
 * subscribes StateHasChanged to the state service's OnChange event, so every state change
 * re-renders the page and refreshes the greeting. Dispose removes that subscription. The greeting
 * is read from the state service's current user on each render of the authorized branch.
 */
using Blazored.SessionStorage;
using Garmelin.Components;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize("ProviderPortalUser")]
    [Route("/Home")]
    public partial class Home : ComponentBase, IDisposable
    {
        [Inject]
        private AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject]
        private IStateService StateService { get; set; }
        /// <summary>
        /// Bound to the loader container's Visible parameter and set to false in
        /// OnInitializedAsync.
        /// </summary>
        private bool _loaderVisible = true;
        private AuthenticatedProviderUser authenticatedUser;

        /// <summary>
        /// CSS for the dual-ring spinner used in the loader template and for page layout classes,
        /// added as raw markup at the end of the page.
        /// </summary>
        private const string LoaderStyles =
            "<style>\n    .lds-dual-ring {\n        display: inline-block;\n        width: 80px;\n        height: 80px;\n    }\n\n" +
            "        .lds-dual-ring:after {\n            content: \" \";\n            display: block;\n            width: 64px;\n            height: 64px;\n            margin: 8px;\n            border-radius: 50%;\n            border: 6px solid #fff;\n            border-color: #fff transparent #fff transparent;\n            animation: lds-dual-ring 1.2s linear infinite;\n        }\n\n" +
            "    @keyframes lds-dual-ring {\n        0% {\n            transform: rotate(0deg);\n        }\n\n        100% {\n            transform: rotate(360deg);\n        }\n    }\n\n" +
            "    .demo-container {\n        position: relative;\n        height: 300px;\n        width: 75%;\n        margin: 0 auto;\n    }\n\n" +
            "    .loader-container-heading {\n        padding-top: 25px;\n    }\n\n" +
            "    .order-summary-row {\n        line-height: 2;\n    }\n\n" +
            "    .kd-demo-heading {\n        text-transform: none;\n        width: 200px;\n        margin: 0 auto;\n        font-size: 17px;\n        color: #555;\n        padding-bottom: 0.5em;\n    }\n\n" +
            "    .k-loader-container {\n        z-index: 1;\n    }\n</style>";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<PageTitle>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, "Provider Portal");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(3, "\n\n");
            __builder.OpenComponent<TelerikLoaderContainer>(4);
            __builder.AddComponentParameter(5, "Visible", _loaderVisible);
            __builder.AddAttribute(6, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(7, "<div class=\"lds-dual-ring\"></div>");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(8, "\n\n");
            __builder.OpenComponent<AuthorizeView>(9);
            // DisplayUserName runs on each render of this branch, so the greeting follows the
            // state service's current user.
            __builder.AddAttribute(10, "Authorized", (RenderFragment<AuthenticationState>)(context => authorized =>
            {
                authorized.AddContent(11, DisplayUserName());
            }));
            __builder.AddAttribute(12, "NotAuthorized", (RenderFragment<AuthenticationState>)(context => notAuthorized =>
            {
                notAuthorized.AddMarkupContent(13, "<p>You need to log in to view this content.</p>");
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(14, "\n\n\n");
            __builder.AddMarkupContent(15, LoaderStyles);
        }

        protected override async Task OnInitializedAsync()
        {
            // Ties re-rendering to state service changes. For example, once the current user is
            // set, the next OnChange re-renders the page and the greeting switches from
            // "Loading..." to the user's name.
            StateService.OnChange += StateHasChanged;
            _loaderVisible = false;
            await base.OnInitializedAsync();
        }
        public void Dispose()
        {
            // Removes the handler added in OnInitializedAsync so the service stops calling
            // StateHasChanged on a disposed component.
            StateService.OnChange -= StateHasChanged;
        }
        /// <summary>
        /// Returns "Hello First Last" only when both names are non-blank. For example, FirstName
        /// "Ann" and LastName "Lee" give "Hello Ann Lee", while a null user or a blank first or
        /// last name gives "Loading...".
        /// </summary>
        private string DisplayUserName()
        {
            authenticatedUser = StateService.CurrentUser;
            if (!String.IsNullOrWhiteSpace(authenticatedUser?.FirstName))
            {
                if (!String.IsNullOrWhiteSpace(authenticatedUser?.LastName))
                {
                    return "Hello " + authenticatedUser.FirstName + " " + authenticatedUser.LastName;
                }
            }
            return "Loading...";
        }
    }
}
