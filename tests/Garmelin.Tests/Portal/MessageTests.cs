/*
 * Works the messages area as Dana: the My Messages grid, the message dialog and Message History.
 * Each step goes through the rendered UI, and the test then reads the outcome from the API's
 * store, because the handlers save after the last render. One test replies to an unread message,
 * which marks the original read and links the reply to it. One sends a new message, which needs a
 * recipient first. One closes a message to mark it read, then archives another, which moves it
 * from My Messages to the archive view.
 */
using System.Text.Json.Nodes;
using Bunit;
using GarmelinApi;
using Xunit;

namespace Garmelin.Tests.Portal;

// P2: My Messages, the message dialog (read, reply, new, archive) and Message History.
public class MessageTests : PortalTestContext
{
    [Fact]
    public void P2_my_messages_lists_unread_bold_a_reply_marks_the_message_read_and_history_finds_the_reply()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        cut.WaitForAssertion(() => Assert.Equal(3, Rows(Grid(cut, "My Messages")).Count));
        var rows = Rows(Grid(cut, "My Messages"));
        // Each first cell holds sender and subject split by a <br>; unread rows carry the bold-row
        // class, so the second, read message is not bold.
        Assert.Equal(new[] { "Helen Carter<br>Care plan update for Evelyn Harper", "Helen Carter<br>Respite change requested", "James Okafor<br>Welcome to the provider portal" },
            rows.Select(r => r.QuerySelector("td").InnerHtml));
        Assert.Equal(new[] { true, false, true }, rows.Select(r => r.ClassList.Contains("bold-row")));

        Act(cut, () => Rows(Grid(cut, "My Messages"))[0].Click());
        cut.WaitForAssertion(() => Assert.Contains("Evelyn's care plan was reviewed", cut.Find(".k-window").TextContent));
        Act(cut, () => Button(cut, "Reply").Click());
        Act(cut, () => cut.Find(".k-window textarea").Input("Thanks, we will start Monday."));
        Act(cut, () => Button(cut, "Send").Click());

        bool IsReply(JsonObject m) => Js.Str(m["subject"]) == "RE: Care plan update for Evelyn Harper";
        // The reply is saved asynchronously after Send, so the test waits on the store rather than
        // on the markup.
        cut.WaitForState(() => Store.All("Message").Any(IsReply));
        var reply = Store.All("Message").Single(IsReply);
        // Replying marks the original message-1 read, and the reply's initialMessage links back to
        // it.
        Assert.True(Js.Bool(Store.Find("Message", "message-1")["read"]));
        Assert.Equal((Dana, "helen.carter@garmelin.example", "Thanks, we will start Monday."),
            (Js.Str(reply["sender"]["email"]), Js.Str(reply["recipient"]["email"]), Js.Str(reply["text"])));
        Assert.Equal("message-1", Js.Str(reply["initialMessage"]["id"]));
        // Row 0 loses bold-row only after the grid reloads with the read flag.
        cut.WaitForAssertion(() => Assert.False(Rows(Grid(cut, "My Messages"))[0].ClassList.Contains("bold-row")));

        Act(cut, () => Button(cut, "Message History").Click());
        // History shows 5 rows: the seeded messages Dana may see plus her new reply.
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll(".card .k-grid tr.k-master-row").Count));
        // Input fills the box, but the search runs on Change, so both events are raised.
        Act(cut, () => cut.Find("input[placeholder^='search by name']").Input("RE: Care"));
        Act(cut, () => cut.Find("input[placeholder^='search by name']").Change("RE: Care"));
        // The reply's first column is its sender, Dana.
        cut.WaitForAssertion(() => Assert.Equal("Dana Whitfield", Assert.Single(cut.FindAll("tr.k-master-row")).QuerySelector("td").TextContent));
    }

    [Fact]
    public void A_new_message_is_not_sent_without_a_recipient_and_goes_to_one_found_by_search()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        Act(cut, () => Button(cut, "New Message").Click());
        // Send with no recipient marks the combobox invalid and stores nothing: the store keeps
        // its 7 seeded messages.
        Act(cut, () => Button(cut, "Send").Click());
        cut.WaitForAssertion(() => Assert.Contains("invalid", cut.Find(".k-window .k-combobox").ClassName));
        Assert.Equal(7, Store.All("Message").Count);

        Act(cut, () => cut.Find(".k-window .k-combobox input").Input("Carter"));
        // The recipient is found by typing part of a name into the combobox, then picking that
        // name from its list.
        Act(cut, () => cut.FindAll(".k-window .k-list-item").Single(li => li.TextContent.Contains("Helen Carter")).Click());
        Act(cut, () => cut.Find(".k-window input.k-textbox").Input("Schedule for December"));
        Act(cut, () => cut.Find(".k-window textarea").Input("Visits move to Tuesdays."));
        Act(cut, () => Button(cut, "Send").Click());

        cut.WaitForState(() => Store.All("Message").Count == 8);
        // The new message is appended, so the store's last entry is the one just sent; it starts
        // unread, and the dialog closes.
        var sent = Store.All("Message").Last();
        Assert.Equal((Dana, "helen.carter@garmelin.example", "Schedule for December", "Visits move to Tuesdays.", false),
            (Js.Str(sent["sender"]["email"]), Js.Str(sent["recipient"]["email"]), Js.Str(sent["subject"]), Js.Str(sent["text"]), Js.Bool(sent["read"])));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));
    }

    [Fact]
    public void Closing_a_received_message_marks_it_read_and_an_archived_one_leaves_my_messages_for_the_archive()
    {
        SignIn(Dana);
        var cut = RenderApp("/");
        Act(cut, () => Row(Grid(cut, "My Messages"), "Welcome to the provider portal").Click());
        Act(cut, () => Button(cut, "Close").Click());
        // Only opening and closing the message, with no reply, is enough to set read on message-4.
        cut.WaitForState(() => Js.Bool(Store.Find("Message", "message-4")["read"]));
        cut.WaitForAssertion(() => Assert.DoesNotContain(Rows(Grid(cut, "My Messages")), r => r.ClassList.Contains("bold-row") && r.TextContent.Contains("Welcome")));

        Act(cut, () => Row(Grid(cut, "My Messages"), "Respite change requested").Click());
        Act(cut, () => Button(cut, "Archive").Click());
        // Archive asks for confirmation first; only OK sets archived on message-2.
        cut.WaitForAssertion(() => Assert.Contains("Are you sure you want to archive this message?", cut.Find(".k-dialog").TextContent));
        Act(cut, () => Button(cut, "OK").Click());
        cut.WaitForState(() => Js.Bool(Store.Find("Message", "message-2")["archived"]));
        // The archived message leaves My Messages: 3 rows become 2.
        cut.WaitForAssertion(() => Assert.Equal(2, Rows(Grid(cut, "My Messages")).Count));
        Assert.DoesNotContain("Respite change requested", Grid(cut, "My Messages").TextContent);

        Act(cut, () => Button(cut, "Message History").Click());
        // History hides archived messages unless showArchivedCheckbox is checked, which raises the
        // count from 3 to 5.
        cut.WaitForAssertion(() => Assert.Equal(3, cut.FindAll("tr.k-master-row").Count));
        Act(cut, () => cut.Find("#showArchivedCheckbox").Change(true));
        cut.WaitForAssertion(() => Assert.Equal(5, cut.FindAll("tr.k-master-row").Count));
        Assert.Contains(cut.FindAll("tr.k-master-row"), r => r.TextContent.Contains("Respite change requested"));
    }
}
