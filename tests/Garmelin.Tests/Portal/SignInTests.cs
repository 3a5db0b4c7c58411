/*
 * Checks signing in to the portal: the greeting, the menu built from the user's permissions,
 * signing out and the page for an email with no active portal user. SignIn must come before
 * rendering, because the layout loads the user on its first render. The last test probes the
 * cascaded user to see that one object is shared by the state service, the authentication service
 * and the HttpClient's token.
 */
using Bunit;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.Extensions.DependencyInjection;
using Garmelin.ProviderClientV2.Pages;
using Xunit;

namespace Garmelin.Tests.Portal;

// P1: sign in, greeting, menu, sign out; the not-authorized page.
public class SignInTests : PortalTestContext
{
    [Fact]
    public void P1_a_signed_in_provider_user_is_greeted_sees_the_menu_and_signs_out()
    {
        SignIn(Dana);
        var cut = RenderPage<Home>();

        cut.WaitForAssertion(() => Assert.Contains("Hello Dana Whitfield", cut.Markup));
        Assert.Equal(new[] { "My Messages", "Claims", "Invoices", "Documents", "Help" }, cut.FindAll("nav a").Select(a => a.TextContent.Trim()));
        // The first menu item opens the user menu, which shows the name and a link to /help.
        Act(cut, () => cut.Find("ul.menu > li").Click());
        Assert.Contains("Dana Whitfield", cut.Find("ul.menu b").TextContent);
        Assert.Equal("/help", cut.Find("ul.menu a[href='/help']").GetAttribute("href"));

        Act(cut, () => cut.FindAll(".dropdown-menu-item").Single(d => d.TextContent.Contains("Log out")).Click());
        // Log out only navigates to authentication/logout; signing out is left to that route.
        Assert.Equal("http://localhost/authentication/logout", Navigation.Uri);
    }

    [Fact]
    public void P1_the_menu_shows_only_the_areas_the_user_may_read()
    {
        SignIn(Marco);
        var cut = RenderPage<Home>();

        // Marco lacks read on Claims, Invoices and Documents, so only My Messages and Help remain.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "My Messages", "Help" }, cut.FindAll("nav a").Select(a => a.TextContent.Trim())));
    }

    [Fact]
    public void P1_an_email_that_is_no_portal_user_lands_on_the_not_authorized_page()
    {
        SignIn(Tom);
        var cut = RenderApp("/");

        cut.WaitForAssertion(() => Assert.Equal("http://localhost/app-user-notauthorized", Navigation.Uri));
        cut.WaitForAssertion(() => Assert.Contains("No active user record found for tom.gale@sunrise.example. Please contact Garmelin Provider Support", cut.Markup));
        // Tom has a stored record but is inactive, so no current user is set and the menu stays
        // empty.
        Assert.Null(State.CurrentUser);
        Assert.Empty(cut.FindAll("nav a"));
    }

    /// <summary>
    /// Renders nothing; it only captures the AuthenticatedProviderUser the layout cascades.
    /// </summary>
    private class CascadeProbe : Microsoft.AspNetCore.Components.ComponentBase
    {
        [Microsoft.AspNetCore.Components.CascadingParameter] public AuthenticatedProviderUser User { get; set; }
    }

    [Fact]
    public void Signing_in_sets_the_provider_user_with_token_billing_provider_and_areas_and_cascades_it()
    {
        SignIn(Marco);
        var cut = RenderPage<CascadeProbe>();

        var user = cut.FindComponent<CascadeProbe>().Instance.User;
        // Same, not Equal: the cascaded user must be the very object held as State.CurrentUser.
        Assert.Same(State.CurrentUser, user);
        Assert.Equal((Marco, "billingprovider-100"), (user.Username, user.PrimaryBillingProvider.Id));
        // The user's token equals the bearer token SignIn put on the HttpClient.
        Assert.Equal(Services.GetRequiredService<HttpClient>().DefaultRequestHeaders.Authorization.Parameter, user.Token);
        Assert.Equal("billingprovider-100", State.SelectedBillingProvider.Id);
        Assert.Equal(Marco, Services.GetRequiredService<IProviderAuthenticationService>().User.Username);
        Assert.NotEmpty(State.Settings.DocTypeList);
        // Marco may write Messages but may not read Document, matching his shorter menu.
        Assert.True(State.HasPermission(SecureArea.Messages, AccessLevel.Write));
        Assert.False(State.HasPermission(SecureArea.Document, AccessLevel.Read));
    }
}
