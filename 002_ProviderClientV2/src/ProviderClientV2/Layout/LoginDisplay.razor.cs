/*
 * Shows the signed-in user's account menu or a login link. An AuthorizeView picks between two
 * fragments by authentication state; the authorized one feeds MenuData, built once in
 * OnInitialized, to a Telerik menu and draws each item through a template that switches on the
 * item's Text. The top entry shows the user's name and avatar, and its children become a Help link
 * and a Log out action that calls NavigateToLogout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Telerik.Blazor.Components;

namespace Garmelin.ProviderClientV2.Layout
{

    [Authorize(Policy = "ProviderPortalUser")]
    public class LoginDisplay : ComponentBase
    {
        /// <summary>
        /// Node of the menu tree; Items holds the submenu entries nested under a node.
        /// </summary>
        public class MenuModel
        {
            public string Text { get; set; }
            public string Url { get; set; }
            public string Icon { get; set; }
            public List<MenuModel> Items { get; set; }
        }

        [Inject] private NavigationManager Navigation { get; set; }
        public List<MenuModel> MenuData { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fragment for signed-in users; auth supplies the identity whose Name fills the top
            // menu entry.
            RenderFragment<AuthenticationState> authorized = auth => menuBuilder =>
            {
                RenderFragment<MenuModel> itemTemplate = item => itemBuilder =>
                {
                    // The template matches on display text, so renaming "Name" or "Log Out" in
                    // GenerateMenuData without changing these checks drops that item into the
                    // generic link branch.
                    if (item.Text == "Name")
                    {
                        itemBuilder.OpenElement(6, "b");
                        itemBuilder.AddAttribute(7, "style", "color: white;");
                        itemBuilder.AddContent(8, auth.User.Identity.Name);
                        itemBuilder.CloseElement();
                        itemBuilder.AddMarkupContent(9, "<img class=\"img-profile rounded-circle\" style=\"padding-left: 10px;\" src=\"img/undraw_profile.svg\">");
                    }
                    else if (item.Text == "Log Out")
                    {
                        itemBuilder.OpenElement(10, "div");
                        itemBuilder.AddAttribute(11, "class", "dropdown-menu-item");
                        // Log out is handled by a click callback rather than a link, so the item's
                        // Url is ignored here.
                        itemBuilder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BeginLogOut));
                        itemBuilder.AddMarkupContent(13, "<a style=\"color: #787878;\">Log out</a>");
                        itemBuilder.CloseElement();
                    }
                    else
                    {
                        itemBuilder.OpenElement(14, "div");
                        itemBuilder.AddAttribute(15, "class", "dropdown-menu-item");
                        // Every other item, such as Help, becomes a NavLink using its Url, with
                        // Icon applied as a CSS class.
                        itemBuilder.OpenComponent<NavLink>(16);
                        itemBuilder.AddAttribute(17, "href", item.Url);
                        itemBuilder.AddAttribute(18, "style", "color: #787878;");
                        itemBuilder.AddAttribute(19, "class", item.Icon);
                        itemBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(21, item.Text)));
                        itemBuilder.CloseComponent();
                        itemBuilder.CloseElement();
                    }
                };

                menuBuilder.OpenComponent<TelerikMenu<MenuModel>>(2);
                menuBuilder.AddAttribute(3, "Data", MenuData);
                menuBuilder.AddAttribute(4, "Class", "menu");
                menuBuilder.AddAttribute(5, "ItemTemplate", itemTemplate);
                menuBuilder.CloseComponent();
            };

            RenderFragment<AuthenticationState> notAuthorized = auth => loginBuilder =>
            {
                loginBuilder.AddMarkupContent(23, "<b><a style=\"color: white;\" href=\"authentication/login\">Log in</a></b>");
            };

            // Sequence numbers are fixed literals so Blazor's diffing can match frames between
            // renders; NotAuthorized uses 22 because 2 to 21 are taken inside the authorized
            // fragments.
            builder.OpenComponent<AuthorizeView>(0);
            builder.AddAttribute(1, "Authorized", authorized);
            builder.AddAttribute(22, "NotAuthorized", notAuthorized);
            builder.CloseComponent();
        }

        protected override void OnInitialized()
        {
            GenerateMenuData();
        }

        public void GenerateMenuData()
        {
            this.MenuData = new()
            {
                new MenuModel
                {
                    Text = "Name",
                    Items = new()
                    {
                        new MenuModel{ Text="Help", Url = "/help", Icon="gear"},
                        new MenuModel{ Text="Log Out", Url = "/authentication/logout", Icon="gear"}
                    }
                }
            };
        }
        /// <summary>
        /// Navigates to the logout route through the authentication extension instead of a plain
        /// NavigateTo.
        /// </summary>
        void BeginLogOut(MouseEventArgs args)
        {
            Navigation.NavigateToLogout("authentication/logout");
        }
    }
}
