/*
 * Drives the provider portal's service-authorization grid through bUnit on the portal test
 * context. Tests open a row's window and answer Accept or Decline through a confirmation dialog.
 * They also send a message about an authorization and print one. Both the rendered grid and the
 * JSON records in Store are then checked. A second class turns on the context's pace flag and
 * checks a combined Authorizations grid that lists and prints both category and service
 * authorizations.
 */
using System.Text.Json.Nodes;
using Bunit;
using Garmelin.Models;
using GarmelinApi;
using Xunit;

namespace Garmelin.Tests.Portal;

// P3: the service authorizations on My Messages' page: accept, decline, message about one, print.
public class AuthorizationTests : PortalTestContext
{
    /// <summary>
    /// Reads providerStatus from the last entry of the authorization's frequency array as a string
    /// holding the enum's number.
    /// </summary>
    private static string Status(JsonObject auth) => Js.Str(auth["frequency"].AsArray().Last()["providerStatus"]);

    /// <summary>
    /// Clicks the action button and waits until the dialog shows the expected confirmation text
    /// before confirming with OK. The wait matters because the dialog renders only after the click.
    /// </summary>
    private void Answer(IRenderedComponent<ProviderClientV2.App> cut, string button, string confirm)
    {
        Act(cut, () => Button(cut, button).Click());
        cut.WaitForAssertion(() => Assert.Contains(confirm, cut.Find(".k-dialog").TextContent));
        Act(cut, () => Button(cut, "OK").Click());
    }

    [Fact]
    public void P3_accepting_and_declining_change_the_store_and_the_grid_and_print_opens_the_print_tab()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        // The default view shows three rows, and the seventh cell holds the provider status.
        cut.WaitForAssertion(() => Assert.Equal(3, Rows(Grid(cut, "Service Authorizations")).Count));
        Assert.Equal(new[] { "Requested", "Requested", "Changed" }, Rows(Grid(cut, "Service Authorizations")).Select(r => r.Children[6].TextContent));

        Act(cut, () => Row(Grid(cut, "Service Authorizations"), "A-50101").Click());
        cut.WaitForAssertion(() => Assert.Contains("Personal Care", cut.Find(".k-window").TextContent));
        // Print is the window action button holding the print icon. It calls blazorOpen with the
        // print route instead of navigating.
        Act(cut, () => cut.Find(".k-window-action .k-svg-i-print").ParentElement.Click());
        Assert.Equal("print?Type=serviceauthorization&Id=serviceauthorization-501", JSInterop.VerifyInvoke("blazorOpen").Arguments[0]);
        // Accepting removes the row from the default view, so the count drops to two.
        Answer(cut, "Accept", "Are you sure you want to Accept? By accepting you agree to deliver the authorized service");
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(Grid(cut, "Service Authorizations")).Count));
        var accepted = Store.Find("ServiceAuthorization", "serviceauthorization-501");
        // The first frequency entry records the signed-in user as approver, and the last entry
        // holds the Accepted number.
        Assert.Equal((((int)ProviderAuthStatus.Accepted).ToString(), Dana), (Status(accepted), Js.Str(accepted["frequency"][0]["providerStatusApprovedUser"])));

        Act(cut, () => Row(Grid(cut, "Service Authorizations"), "A-50201").Click());
        Answer(cut, "Decline", "Are you sure you want to Decline? By declining you will not deliver this service");
        // After declining, only A-50301 is left, with its authorization number in the fifth cell.
        cut.WaitForAssertion(() => Assert.Equal("A-50301", Assert.Single(Rows(Grid(cut, "Service Authorizations"))).Children[4].TextContent));
        Assert.Equal(((int)ProviderAuthStatus.Declined).ToString(), Status(Store.Find("ServiceAuthorization", "serviceauthorization-502")));

        // Switching the toolbar dropdown to All brings back the answered rows, five in total.
        Act(cut, () => cut.Find(".k-grid-toolbar .k-dropdownlist button").Click());
        Act(cut, () => cut.FindAll(".k-grid-toolbar li.k-list-item").Single(li => li.TextContent == "All").Click());
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Accepted", "Declined", "Changed", "Accepted", "Declined" },
            Rows(Grid(cut, "Service Authorizations")).Select(r => r.Children[6].TextContent)));
    }

    [Fact]
    public void Cancelling_the_confirmation_leaves_the_authorization_as_it_was_and_shows_it_again()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        Act(cut, () => Row(Grid(cut, "Service Authorizations"), "A-50101").Click());
        Act(cut, () => Button(cut, "Accept").Click());
        // Cancel returns to the authorization window instead of closing it, and the store keeps
        // Requested.
        Act(cut, () => Button(cut, "Cancel").Click());

        cut.WaitForAssertion(() => Assert.Contains("Personal Care", cut.Find(".k-window").TextContent));
        Assert.Equal(((int)ProviderAuthStatus.Requested).ToString(), Status(Store.Find("ServiceAuthorization", "serviceauthorization-501")));
        Assert.Equal(3, Rows(Grid(cut, "Service Authorizations")).Count);
    }

    [Fact]
    public void A_message_about_an_authorization_carries_its_member_and_authorization()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        Act(cut, () => Row(Grid(cut, "Service Authorizations"), "A-50301").Click());
        Act(cut, () => Button(cut, "Send Message").Click());
        // The message window opens with the member already filled in from the authorization.
        cut.WaitForAssertion(() => Assert.Contains("Harper, Evelyn (M1001)", cut.Find(".k-window").TextContent));
        Act(cut, () => cut.Find(".k-window .k-combobox input").Input("Carter"));
        Act(cut, () => cut.FindAll(".k-window .k-list-item").Single(li => li.TextContent.Contains("Helen Carter")).Click());
        Act(cut, () => cut.Find(".k-window input.k-textbox").Input("Respite change"));
        Act(cut, () => Button(cut, "Send").Click());

        // Waiting for eight stored messages means the new one has arrived, and the last one is
        // taken as the sent message.
        cut.WaitForState(() => Store.All("Message").Count == 8);
        var sent = Store.All("Message").Last();
        Assert.Equal(("serviceauthorization-503", "member-1001", Dana), (Js.Str(sent["serviceAuthorization"]["id"]), Js.Str(sent["member"]["id"]), Js.Str(sent["sender"]["email"])));
    }
}

// P3 when the settings say PACE: every authorization of the billing provider, category and service, from the signed-in provider user.
public class PaceAuthorizationTests() : PortalTestContext(pace: true)
{
    [Fact]
    public void Under_PACE_the_grid_lists_category_and_service_authorizations_and_prints_either()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        // With pace on, the grid is titled Authorizations and lists seven rows, and no toolbar
        // mentions Service Authorizations.
        cut.WaitForAssertion(() => Assert.Equal(7, Rows(Grid(cut, "Authorizations")).Count));
        Assert.Empty(cut.FindAll(".k-grid-toolbar").Where(t => t.TextContent.Contains("Service Authorizations")));

        Act(cut, () => Row(Grid(cut, "Authorizations"), "A-50101").Click());
        cut.WaitForAssertion(() => Assert.Contains("T1019", cut.Find(".k-window").TextContent));
        Act(cut, () => cut.Find(".k-window-action .k-svg-i-print").ParentElement.Click());
        Act(cut, () => Button(cut, "Close").Click());
        Act(cut, () => Row(Grid(cut, "Authorizations"), "P-30101").Click());
        Act(cut, () => cut.Find(".k-window-action .k-svg-i-print").ParentElement.Click());

        // The two blazorOpen calls differ in Type, so each row prints through the route for its
        // own kind.
        Assert.Equal(new[] { "print?Type=serviceauthorization&Id=serviceauthorization-501", "print?Type=categoryauthorization&Id=authorization-301" },
            JSInterop.Invocations["blazorOpen"].Select(i => i.Arguments[0]));
    }
}
