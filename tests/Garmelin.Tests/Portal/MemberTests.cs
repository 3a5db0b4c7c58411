/*
 * Drives the portal's members list and member record as a signed-in user would. Dana has every
 * area, so she can search the list, open a member and step through every tab, each checked by its
 * row count or text. Marco sees only the tabs for the areas he is granted. A member of another
 * billing provider is not shown: the user is sent to the home page instead.
 */
using Bunit;
using Xunit;

namespace Garmelin.Tests.Portal;

// P4: the billing provider's members and a member's record with its tabs.
public class MemberTests : PortalTestContext
{
    private static List<string> Texts(IEnumerable<AngleSharp.Dom.IElement> elements) => elements.Select(Text).ToList();

    /// <summary>
    /// Single fails while the tab is missing or its title is duplicated, and Act retries until it
    /// passes; the click runs on the dispatcher, so no render lands between the find and the click.
    /// </summary>
    private void Tab(IRenderedComponent<ProviderClientV2.App> cut, string title) =>
        Act(cut, () => cut.FindAll(".NoPad .k-tabstrip-item").Single(t => t.TextContent == title).Click());

    [Fact]
    public void P4_the_members_list_searches_and_opens_a_members_record_with_each_tab()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        // The list is ordered by last name, and column 1 holds "Last, First".
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Briggs, Walter", "Delgado, Rosa", "Harper, Evelyn" },
            Rows(Grid(cut, "Members")).Select(r => r.Children[1].TextContent)));
        // Typing "harp" must leave exactly one row, Harper, which is then opened.
        Act(cut, () => Grid(cut, "Members").QuerySelector(".k-grid-search input").Input("harp"));
        Act(cut, () => Assert.Single(Rows(Grid(cut, "Members"))).Click());

        cut.WaitForAssertion(() => Assert.Equal("Evelyn Harper (M1001)", Text(cut.Find(".card-header"))));
        Assert.EndsWith("/memberDetail/member-1001", Navigation.Uri);
        // Only the current program is grouped until Show History also shows past ones, here PACE.
        Assert.Equal(new[] { "HCBS Waiver" }, Texts(cut.FindAll(".group-header-text")));
        Act(cut, () => Button(cut, "Show History").Click());
        cut.WaitForAssertion(() => Assert.Equal(new[] { "HCBS Waiver", "PACE" }, Texts(cut.FindAll(".group-header-text"))));
        Assert.Contains("2217 N Kedzie Ave", cut.FindAll(".card").First(c => Text(c.QuerySelector(".card-header")) == "Address").TextContent);
        Assert.Equal(new[] { "Auths", "Assessments", "Care Plan", "Contacts", "Docs", "Messages" }, Texts(cut.FindAll(".NoPad .k-tabstrip-item")));

        // Auths is the tab open by default; column 4 of its rows holds the authorization numbers.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "A-50101", "A-50301" }, cut.FindAll(".NoPad .k-tabstrip-content tr.k-master-row").Select(r => r.Children[4].TextContent)));
        Tab(cut, "Assessments");
        cut.WaitForAssertion(() => Assert.Equal(4, cut.FindAll(".NoPad .k-tabstrip-content tr.k-master-row").Count));
        Tab(cut, "Care Plan");
        cut.WaitForAssertion(() => Assert.Contains("Evelyn wants to keep living safely in her own home.", cut.Find(".NoPad .k-tabstrip-content").TextContent));
        Tab(cut, "Contacts");
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".NoPad .k-tabstrip-content tr.k-master-row").Count));
        Tab(cut, "Docs");
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll(".NoPad .k-tabstrip-content tr.k-master-row").Count));
        Tab(cut, "Messages");
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".NoPad .k-tabstrip-content tr.k-master-row").Count));
    }

    [Fact]
    public void A_user_granted_only_some_areas_sees_only_their_tabs()
    {
        // Marco is granted only some areas, so only the Auths, Assessments and Messages tabs
        // appear.
        SignIn(Marco);
        var cut = RenderApp("/memberDetail/member-1001");
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Auths", "Assessments", "Messages" }, Texts(cut.FindAll(".NoPad .k-tabstrip-item"))));
    }

    [Fact]
    public void A_member_of_another_billing_provider_is_not_shown_and_the_user_is_sent_home()
    {
        SignIn(Dana);
        // member-2001 belongs to another billing provider than Dana's.
        var cut = RenderApp("/memberDetail/member-2001");
        cut.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
        cut.WaitForAssertion(() => Assert.Contains("My Messages", cut.Markup));
        // Leaving the page is not enough: the member's name must never reach the markup.
        Assert.DoesNotContain("Samuel", cut.Markup);
    }
}
