/*
 * A modal window for viewing, composing, replying to, forwarding and archiving a single Message.
 * It is built in code with RenderTreeBuilder. An existing message (one with an Id) is shown
 * read-only. A new message gets editable recipient, document, subject and text fields. Reply and
 * Forward fill responseMessage and switch on responseMode, which adds a second editable form
 * beside the original. Send, archive and close all go through SaveMessage, MarkAsReadAndClose and
 * CloseDialog, which persist through IApiService, raise MessageSent and hide the window through
 * SetVisibility so the parent's Visible binding follows.
 */
using System.Linq.Expressions;
using System.Net;
using System.Text.RegularExpressions;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public class MessageDialog : MComponent
{
    /// <summary>
    /// The message being shown or composed. The render code reads its members without a null check,
    /// so the window content expects it to be set; only the title and the Send/Archive visibility
    /// checks tolerate null.
    /// </summary>
    [Parameter]
    public Message Message { get; set; }

    /// <summary>
    /// Paired with VisibleChanged for two-way binding; SetVisibility writes this locally and then
    /// notifies the parent.
    /// </summary>
    [Parameter]
    public bool Visible { get; set; }

    [Parameter]
    public EventCallback<bool> VisibleChanged { get; set; }

    /// <summary>
    /// Raised after a message or reply is saved, and after an unread message is marked read on
    /// close, so the parent can refresh.
    /// </summary>
    [Parameter]
    public EventCallback MessageSent { get; set; }

    /// <summary>
    /// When false, a new message about a member gets no document picker.
    /// </summary>
    [Parameter]
    public bool DocumentAttachmentEnabled { get; set; } = true;

    /// <summary>
    /// Used as the sender of replies and forwards, and compared by email with the message recipient
    /// to decide read-marking and archiving.
    /// </summary>
    [Parameter]
    public MessageUser CurrentUser { get; set; }

    [Inject]
    private IJSRuntime JsRuntime { get; set; }

    [Inject]
    private HttpClient Http { get; set; }

    [Inject]
    private IApiService ApiService { get; set; }

    /// <summary>
    /// Supplies the confirmation prompt used before archiving.
    /// </summary>
    [CascadingParameter]
    public DialogFactory Dialogs { get; set; }

    /// <summary>
    /// Holds the reply or forward draft; it is replaced by a fresh Message each time
    /// OpenMessageReply or OpenMessageForward runs.
    /// </summary>
    private Message responseMessage = new();
    /// <summary>
    /// Last lookup result for the new-message recipient box; SelectedRecipientEmail resolves the
    /// chosen email against it.
    /// </summary>
    private IEnumerable<MessageUser> recipients;
    /// <summary>
    /// Separate from recipients so the reply box's lookups don't change the list the main form
    /// resolves against.
    /// </summary>
    private IEnumerable<MessageUser> responseRecipients;
    /// <summary>
    /// Last document search result, kept so SelectDocument can map the chosen Id back to a full
    /// entry.
    /// </summary>
    private IEnumerable<DocumentSearchModel> documents;
    private string responseRecipientSearchString;
    private string documentSearchString;
    /// <summary>
    /// Backing field of SelectedRecipientEmail; the combo box binds to the email string, not to the
    /// MessageUser.
    /// </summary>
    private string selectedRecipientEmail;

    /// <summary>
    /// Captured form references; SaveMessage calls Validate on their EditContext, so the matching
    /// form must have rendered first.
    /// </summary>
    EditForm messageForm;
    EditForm messageResponseForm;
    TelerikTextArea messageResponseTextArea;

    /// <summary>
    /// True while a reply or forward is being written; it adds the response column, shows Send and
    /// hides Archive and the Reply/Forward buttons.
    /// </summary>
    bool responseMode;
    /// <summary>
    /// Adds the "invalid" CSS class to the recipient boxes after a failed send with no recipient;
    /// only OpenMessageReply clears it.
    /// </summary>
    bool missingRecipient;

    /// <summary>
    /// A message that already has an Id has been stored and is only viewed, never edited.
    /// </summary>
    bool ReadOnly => Message?.Id != null;
    /// <summary>
    /// Compares the current user with the recipient by email, not by object identity.
    /// </summary>
    bool CurrentUserIsRecipient => CurrentUser?.Email == Message?.Recipient?.Email;
    string SelectedRecipientEmail
    {
        get => selectedRecipientEmail;
        set
        {
            selectedRecipientEmail = value;
            // Each change of the combo box value also sets Message.Recipient by looking the email
            // up in the last loaded recipients; an email not in that list sets it to null.
            Message.Recipient = recipients.FirstOrDefault(p => p.Email == value);
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants per call site because Blazor's diffing matches frames
    /// by them. Each nested lambda gets its own builder and so restarts at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The .message class gives the message text area in both forms its 120px height.
        builder.AddMarkupContent(0, "<style>\n    .message {\n        height: 120px;\n    }\n</style>\n\n");
        builder.OpenComponent<TelerikWindow>(1);
        builder.AddComponentParameter(2, "Centered", true);
        builder.AddComponentParameter(3, "Visible", Visible);
        builder.AddComponentParameter(4, "Draggable", false);
        builder.AddComponentParameter(5, "Modal", true);
        // The title reads "Message" and adds a red "(archived)" label when the message is
        // archived.
        builder.AddComponentParameter(6, "WindowTitle", (RenderFragment)(title =>
        {
            title.AddMarkupContent(0, "\n        Message\n");
            if (Message?.Archived ?? false)
            {
                title.AddMarkupContent(1, "<span style=\"padding-left:5px\"><label style=\"color: red;\">(archived)</label></span>");
            }
        }));
        // Method groups are cast to RenderFragment so they run as the window's action and content
        // templates.
        builder.AddComponentParameter(7, "WindowActions", (RenderFragment)RenderWindowActions);
        builder.AddComponentParameter(8, "WindowContent", (RenderFragment)RenderWindowContent);
        builder.CloseComponent();
    }

    private void RenderWindowActions(RenderTreeBuilder actions)
    {
        // Each action sits inside a Secure component given an area and access level: Write for
        // Send, Delete for Archive, Read for Close.
        actions.OpenComponent<Secure>(0);
        actions.AddComponentParameter(1, "Area", SecureArea.Messages);
        actions.AddComponentParameter(2, "Access", AccessLevel.Write);
        actions.AddComponentParameter(3, "ChildContent", (RenderFragment)(send =>
        {
            send.OpenComponent<WindowAction>(0);
            send.AddComponentParameter(1, "Icon", SvgIcon.Envelop);
            send.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveMessage));
            send.AddComponentParameter(3, "Title", "Send");
            // Send shows for a new message or in response mode. For a stored message without a
            // reply or forward under way it is hidden.
            send.AddComponentParameter(4, "Hidden", Message?.Id != null && !responseMode);
            send.CloseComponent();
        }));
        actions.CloseComponent();

        actions.OpenComponent<Secure>(4);
        actions.AddComponentParameter(5, "Area", SecureArea.Messages);
        actions.AddComponentParameter(6, "Access", AccessLevel.Delete);
        actions.AddComponentParameter(7, "ChildContent", (RenderFragment)(archive =>
        {
            archive.OpenComponent<WindowAction>(0);
            archive.AddComponentParameter(1, "Icon", SvgIcon.FolderUp);
            archive.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ArchiveMessage));
            archive.AddComponentParameter(3, "Title", "Archive");
            // Archive shows only for a stored, not yet archived message whose recipient is the
            // current user, and only outside response mode. For example, an unread inbox message
            // shows Archive until Reply is pressed.
            archive.AddComponentParameter(4, "Hidden", Message?.Id == null || responseMode || Message.Archived || !CurrentUserIsRecipient);
            archive.CloseComponent();
        }));
        actions.CloseComponent();

        actions.OpenComponent<Secure>(8);
        actions.AddComponentParameter(9, "Area", SecureArea.Messages);
        actions.AddComponentParameter(10, "Access", AccessLevel.Read);
        actions.AddComponentParameter(11, "ChildContent", (RenderFragment)(close =>
        {
            close.OpenComponent<WindowAction>(0);
            close.AddComponentParameter(1, "Name", "Close");
            // Close marks the message read when appropriate before hiding the window.
            close.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, MarkAsReadAndClose));
            close.CloseComponent();
        }));
        actions.CloseComponent();
    }

    private void RenderWindowContent(RenderTreeBuilder content)
    {
        content.OpenElement(0, "div");
        content.AddAttribute(1, "class", "row flex-nowrap");

        content.OpenElement(2, "div");
        content.AddAttribute(3, "class", "col");
        content.OpenComponent<EditForm>(4);
        content.AddComponentParameter(5, "Model", Message);
        // The EditContext argument is ignored; the lambda returns the RenderMessageForm method as
        // the form body. The captured form reference is used later for validation.
        content.AddComponentParameter(6, "ChildContent", (RenderFragment<EditContext>)(context => RenderMessageForm));
        content.AddComponentReferenceCapture(7, form => messageForm = (EditForm)form);
        content.CloseComponent();
        content.CloseElement();

        // The response column is only present while replying or forwarding, so messageResponseForm
        // and messageResponseTextArea exist only after a render in that mode.
        if (responseMode)
        {
            content.OpenElement(8, "div");
            content.AddAttribute(9, "class", "col");
            content.OpenComponent<EditForm>(10);
            content.AddComponentParameter(11, "Model", responseMessage);
            content.AddComponentParameter(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderResponseForm));
            content.AddComponentReferenceCapture(13, form => messageResponseForm = (EditForm)form);
            content.CloseComponent();
            content.CloseElement();
        }

        content.CloseElement();
    }

    /// <summary>
    /// Builds the original-message form. Member, Authorization and Document rows appear only when
    /// those values are set, and editable controls are swapped for plain text once the message is
    /// stored.
    /// </summary>
    private void RenderMessageForm(RenderTreeBuilder form)
    {
        form.OpenComponent<DataAnnotationsValidator>(0);
        form.CloseComponent();

        form.OpenComponent<StackedField>(1);
        form.AddComponentParameter(2, "Label", "Sender");
        form.AddComponentParameter(3, "ChildContent", (RenderFragment)(sender => sender.AddContent(0, UserDisplay(Message.Sender, false))));
        form.CloseComponent();

        form.OpenComponent<StackedEditField>(4);
        form.AddComponentParameter(5, "Label", "Recipient");
        form.AddComponentParameter(6, "ChildContent", (RenderFragment)(recipient =>
        {
            // New messages pick a recipient through the lookup box; stored ones just show the
            // name.
            if (!ReadOnly)
            {
                recipient.AddContent(0, (RenderFragment)RenderRecipientComboBox);
            }
            else
            {
                recipient.AddContent(1, UserDisplay(Message.Recipient, false));
            }
        }));
        form.CloseComponent();

        form.OpenComponent<StackedField>(7);
        form.AddComponentParameter(8, "Label", "Member");
        form.AddComponentParameter(9, "Visible", Message.Member != null);
        form.AddComponentParameter(10, "ChildContent", (RenderFragment)(member =>
        {
            member.OpenElement(0, "a");
            member.AddAttribute(1, "href", "memberDetail/" + Message.Member.IdShort);
            member.AddContent(2, MemberExtensions.FormatFullNameLastFirstId(Message.Member));
            member.CloseElement();
        }));
        form.CloseComponent();

        form.OpenComponent<StackedField>(11);
        form.AddComponentParameter(12, "Label", "Authorization");
        form.AddComponentParameter(13, "Visible", Message.ServiceAuthorization != null);
        form.AddComponentParameter(14, "ChildContent", (RenderFragment)(authorization =>
        {
            authorization.AddContent(0, Message.ServiceAuthorization.CodeDisplay);
            authorization.AddMarkupContent(1, "\n                        <br>\n                        ");
            authorization.AddContent(2, Message.ServiceAuthorization.FrequencyDisplay);
        }));
        form.CloseComponent();

        // A stored message shows its attached document as a download link. A new message about a
        // member gets a document picker instead, unless DocumentAttachmentEnabled is false.
        // Without a member there is nothing to search documents by, so no picker is shown.
        if (ReadOnly && Message.Document != null)
        {
            form.OpenComponent<StackedEditField>(15);
            form.AddComponentParameter(16, "Label", "Document");
            form.AddComponentParameter(17, "ChildContent", DocumentLink(() => Message.Document));
            form.CloseComponent();
        }
        else if (!ReadOnly && Message.Member != null && DocumentAttachmentEnabled)
        {
            form.OpenComponent<StackedEditField>(18);
            form.AddComponentParameter(19, "Label", "Document");
            form.AddComponentParameter(20, "ChildContent", (RenderFragment)RenderDocumentComboBox);
            form.CloseComponent();
        }

        form.OpenComponent<StackedEditField>(21);
        form.AddComponentParameter(22, "Label", "Subject");
        form.AddComponentParameter(23, "ChildContent", (RenderFragment)(subject =>
        {
            subject.OpenComponent<TelerikTextBox>(0);
            subject.AddComponentParameter(1, "Class", "garmelin-textbox");
            subject.AddComponentParameter(2, "Enabled", !ReadOnly);
            subject.AddComponentParameter(3, "Width", "400px");
            subject.AddComponentParameter(4, "Value", Message.Subject);
            subject.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Message.Subject = value));
            subject.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => Message.Subject));
            subject.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<StackedEditField>(24);
        form.AddComponentParameter(25, "Label", "Message");
        form.AddComponentParameter(26, "ChildContent", (RenderFragment)(text =>
        {
            // Stored messages show their text in a scrolling div instead of a disabled text area.
            if (!ReadOnly)
            {
                text.OpenComponent<TelerikTextArea>(0);
                text.AddComponentParameter(1, "Enabled", !ReadOnly);
                text.AddComponentParameter(2, "Width", "400px");
                text.AddComponentParameter(3, "Class", "garmelin-textbox message");
                text.AddComponentParameter(4, "Value", Message.Text);
                text.AddComponentParameter(5, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Message.Text = value));
                text.AddComponentParameter(6, "ValueExpression", (Expression<Func<string>>)(() => Message.Text));
                text.CloseComponent();
            }
            else
            {
                text.OpenElement(7, "div");
                text.AddAttribute(8, "style", "width: 400px; height: 120px; overflow-y: auto; overflow-x: hidden; border: 1px lightgray solid; padding: 0 .25rem 0 .25rem; font-size: .8rem;");
                // The text is HTML-encoded first, so any markup in it shows as literal characters.
                // Only then are newlines turned into <br /> tags, which the MarkupString renders
                // as line breaks. For example, "a<b>\nc" becomes "a&lt;b&gt;<br />c".
                text.AddContent(9, (MarkupString)WebUtility.HtmlEncode(Message.Text).Replace(Environment.NewLine, "<br />"));
                text.CloseElement();
            }
        }));
        form.CloseComponent();

        // Forward and Reply are offered only for a stored message and disappear once one of them
        // has switched on response mode.
        if (Message.Id != null && !responseMode)
        {
            form.OpenElement(27, "div");
            form.AddAttribute(28, "style", "padding-top: 5px;");

            form.OpenComponent<MButton>(29);
            form.AddComponentParameter(30, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMessageForward));
            form.AddComponentParameter(31, "Class", "float-end");
            form.AddComponentParameter(32, "Access", (AccessLevel?)AccessLevel.Write);
            form.AddComponentParameter(33, "Area", (SecureArea?)SecureArea.Messages);
            form.AddComponentParameter(34, "Icon", SvgIcon.ArrowRight);
            form.AddComponentParameter(35, "ChildContent", (RenderFragment)(label => label.AddContent(0, "Foward")));
            form.CloseComponent();

            form.OpenComponent<MButton>(36);
            form.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMessageReply));
            form.AddComponentParameter(38, "Class", "float-end");
            form.AddComponentParameter(39, "Access", (AccessLevel?)AccessLevel.Write);
            form.AddComponentParameter(40, "Area", (SecureArea?)SecureArea.Messages);
            form.AddComponentParameter(41, "Icon", SvgIcon.ArrowRotateCcw);
            form.AddComponentParameter(42, "ChildContent", (RenderFragment)(label => label.AddContent(0, "Reply")));
            form.CloseComponent();

            form.CloseElement();
        }
    }

    /// <summary>
    /// Builds the reply/forward draft form. Unlike the original form, subject and text are always
    /// editable, and the recipient box accepts custom text.
    /// </summary>
    private void RenderResponseForm(RenderTreeBuilder form)
    {
        form.OpenComponent<DataAnnotationsValidator>(0);
        form.CloseComponent();

        form.OpenComponent<StackedField>(1);
        form.AddComponentParameter(2, "Label", "Sender");
        form.AddComponentParameter(3, "ChildContent", (RenderFragment)(sender => sender.AddContent(0, UserDisplay(responseMessage.Sender, false))));
        form.CloseComponent();

        form.OpenComponent<StackedField>(4);
        form.AddComponentParameter(5, "Label", "Recipient");
        form.AddComponentParameter(6, "ChildContent", (RenderFragment)(recipient =>
        {
            recipient.OpenComponent<TelerikComboBox<MessageUser, string>>(0);
            // With custom values allowed, typed text that matches no loaded user leaves
            // responseMessage.Recipient null in SelectReplyRecipient, so SaveMessage flags a
            // missing recipient.
            recipient.AddComponentParameter(1, "AllowCustom", true);
            recipient.AddComponentParameter(2, "Placeholder", responseMessage.Recipient?.Name ?? "Search Recipients");
            recipient.AddComponentParameter(3, "TextField", "Name");
            recipient.AddComponentParameter(4, "ValueField", "Email");
            recipient.AddComponentParameter(5, "Filterable", true);
            recipient.AddComponentParameter(6, "Width", "350");
            recipient.AddComponentParameter(7, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadReplyRecipients));
            // OnChange maps the chosen email back to a MessageUser; ValueChanged only tracks the
            // displayed string.
            recipient.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, SelectReplyRecipient));
            recipient.AddComponentParameter(9, "Class", missingRecipient ? "invalid garmelin-combobox" : "garmelin-combobox");
            recipient.AddComponentParameter(10, "Value", responseRecipientSearchString);
            recipient.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => responseRecipientSearchString = value));
            recipient.AddComponentParameter(12, "ValueExpression", (Expression<Func<string>>)(() => responseRecipientSearchString));
            recipient.AddComponentParameter(13, "ComboBoxSettings", PopupSettings("600px"));
            recipient.AddComponentParameter(14, "ItemTemplate", (RenderFragment<MessageUser>)(user => UserDisplay(user, true)));
            recipient.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<StackedField>(7);
        form.AddComponentParameter(8, "Label", "Member");
        form.AddComponentParameter(9, "Visible", responseMessage.Member != null);
        form.AddComponentParameter(10, "ChildContent", (RenderFragment)(member => member.AddContent(0, MemberExtensions.FormatFullNameLastFirstId(responseMessage.Member))));
        form.CloseComponent();

        form.OpenComponent<StackedField>(11);
        form.AddComponentParameter(12, "Label", "Authorization");
        form.AddComponentParameter(13, "Visible", responseMessage.ServiceAuthorization != null);
        form.AddComponentParameter(14, "ChildContent", (RenderFragment)(authorization =>
        {
            authorization.AddContent(0, responseMessage.ServiceAuthorization.CodeDisplay);
            authorization.AddMarkupContent(1, "\n                        <br>\n                        ");
            authorization.AddContent(2, responseMessage.ServiceAuthorization.FrequencyDisplay);
        }));
        form.CloseComponent();

        form.OpenComponent<StackedEditField>(15);
        form.AddComponentParameter(16, "Label", "Document");
        form.AddComponentParameter(17, "Visible", responseMessage.Document != null);
        form.AddComponentParameter(18, "ChildContent", DocumentLink(() => responseMessage.Document));
        form.CloseComponent();

        form.OpenComponent<StackedEditField>(19);
        form.AddComponentParameter(20, "Label", "Subject");
        form.AddComponentParameter(21, "ChildContent", (RenderFragment)(subject =>
        {
            subject.OpenComponent<TelerikTextBox>(0);
            subject.AddComponentParameter(1, "Class", "garmelin-textbox");
            subject.AddComponentParameter(2, "Width", "400px");
            subject.AddComponentParameter(3, "Value", responseMessage.Subject);
            subject.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => responseMessage.Subject = value));
            subject.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => responseMessage.Subject));
            subject.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<StackedEditField>(22);
        form.AddComponentParameter(23, "Label", "Message");
        form.AddComponentParameter(24, "ChildContent", (RenderFragment)(text =>
        {
            text.OpenComponent<TelerikTextArea>(0);
            text.AddComponentParameter(1, "Class", "garmelin-textbox message");
            text.AddComponentParameter(2, "Width", "400px");
            text.AddComponentParameter(3, "Value", responseMessage.Text);
            text.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, value => responseMessage.Text = value));
            text.AddComponentParameter(5, "ValueExpression", (Expression<Func<string>>)(() => responseMessage.Text));
            // Captured so the open handlers can put focus in the reply text after the form
            // appears.
            text.AddComponentReferenceCapture(6, area => messageResponseTextArea = (TelerikTextArea)area);
            text.CloseComponent();
        }));
        form.CloseComponent();
    }

    /// <summary>
    /// The recipient lookup for a new message. Items come from LoadRecipients, and the chosen email
    /// is written through the SelectedRecipientEmail property.
    /// </summary>
    private void RenderRecipientComboBox(RenderTreeBuilder field)
    {
        field.OpenComponent<TelerikComboBox<MessageUser, string>>(0);
        field.AddComponentParameter(1, "Placeholder", "Search Recipients");
        field.AddComponentParameter(2, "TextField", "Name");
        field.AddComponentParameter(3, "ValueField", "Email");
        field.AddComponentParameter(4, "Filterable", true);
        field.AddComponentParameter(5, "Width", "350");
        field.AddComponentParameter(6, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadRecipients));
        field.AddComponentParameter(7, "Class", missingRecipient ? "invalid garmelin-combobox" : "garmelin-combobox");
        field.AddComponentParameter(8, "Value", SelectedRecipientEmail);
        field.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedRecipientEmail = value));
        field.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => SelectedRecipientEmail));
        field.AddComponentParameter(11, "ComboBoxSettings", PopupSettings("600px"));
        field.AddComponentParameter(12, "ItemTemplate", (RenderFragment<MessageUser>)(user => UserDisplay(user, true)));
        field.CloseComponent();
    }

    /// <summary>
    /// The document picker, bound by document Id. Searches go to LoadDocuments, and a pick goes
    /// through SelectDocument to set Message.Document.
    /// </summary>
    private void RenderDocumentComboBox(RenderTreeBuilder field)
    {
        field.OpenComponent<TelerikComboBox<DocumentSearchModel, string>>(0);
        field.AddComponentParameter(1, "Class", "garmelin-combobox");
        field.AddComponentParameter(2, "Placeholder", "None");
        field.AddComponentParameter(3, "ValueField", "Id");
        field.AddComponentParameter(4, "TextField", "Name");
        field.AddComponentParameter(5, "Filterable", true);
        field.AddComponentParameter(6, "Width", "400px");
        field.AddComponentParameter(7, "OnRead", EventCallback.Factory.Create<ComboBoxReadEventArgs>(this, LoadDocuments));
        field.AddComponentParameter(8, "OnChange", EventCallback.Factory.Create<object>(this, SelectDocument));
        field.AddComponentParameter(9, "Value", documentSearchString);
        field.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, value => documentSearchString = value));
        field.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => documentSearchString));
        field.AddComponentParameter(12, "ComboBoxSettings", PopupSettings("400px"));
        // Each item shows the name, a space and DocDate as month/day/year without leading zeros;
        // when DocDate is null only the name and space are added.
        field.AddComponentParameter(13, "ItemTemplate", (RenderFragment<DocumentSearchModel>)(document => item =>
        {
            item.AddContent(0, document.Name);
            item.AddContent(1, " ");
            item.AddContent(2, document.DocDate?.ToString("M/d/yyyy"));
        }));
        field.CloseComponent();
    }

    /// <summary>
    /// Produces the nested ComboBoxPopupSettings child that sets the dropdown width: 600px for
    /// recipient lists, 400px for documents.
    /// </summary>
    private static RenderFragment PopupSettings(string width) => settings =>
    {
        settings.OpenComponent<ComboBoxPopupSettings>(0);
        settings.AddComponentParameter(1, "Width", width);
        settings.CloseComponent();
    };

    /// <summary>
    /// Renders a user's name, bold inside dropdown items, followed by a billing-provider note.
    /// </summary>
    private static RenderFragment UserDisplay(MessageUser user, bool bold) => display =>
    {
        if (bold)
        {
            display.OpenElement(0, "b");
            display.AddContent(1, user.Name);
            display.CloseElement();
        }
        else
        {
            display.AddContent(2, user.Name);
        }

        // Multiple providers win over a single name. A user with BillingProviderName "North" shows
        // as "Name (North)", and with neither set only the name is shown.
        if (user.MultipleBillingProviders)
        {
            display.AddMarkupContent(3, "<span style=\"padding-left: 5px;\">\n    (Multiple)\n</span>");
        }
        else if (user.BillingProviderName != null)
        {
            display.OpenElement(4, "span");
            display.AddAttribute(5, "style", "padding-left: 5px;");
            display.AddContent(6, "(" + user.BillingProviderName + ")");
            display.CloseElement();
        }
    };

    /// <summary>
    /// Takes a getter rather than a DocumentInfo so the link reads the current document both when
    /// rendering and when clicked, even if the message's Document has changed since the fragment
    /// was created.
    /// </summary>
    private RenderFragment DocumentLink(Func<DocumentInfo> document) => link =>
    {
        link.OpenElement(0, "span");
        link.AddAttribute(1, "class", "link");
        link.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DownloadDocument(document())));
        link.AddContent(3, document().Name);
        link.CloseElement();
    };

    private async Task LoadDocuments(ComboBoxReadEventArgs args)
    {
        // The combo box's first filter value is the typed search text; with no filter it is null
        // and the search runs without text.
        documentSearchString = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();
        var documentParameters = new DocumentParameters()
        {
            SearchString = documentSearchString,
            OwnerId = Message.Member.Id,
            BillingProviderId = StateService.SelectedBillingProvider?.Id,
            OrderBy = "CreatedDate,desc",
            Take = 50,
            Skip = 0
        };
        // Asks for the 50 newest documents (CreatedDate descending) owned by the message's member,
        // limited to the selected billing provider when StateService has one.
        var results = await ApiService.SearchPagedAsync<Document, DocumentSearchModel>(documentParameters);

        // Cached in documents as well as returned to the combo box, because SelectDocument needs
        // the entries behind the Ids.
        args.Data = documents = results.Data;
    }

    /// <summary>
    /// Downloads the document bytes from the API and hands them as a stream to the page's
    /// downloadFileFromStream JavaScript function to save in the browser.
    /// </summary>
    private async Task DownloadDocument(DocumentInfo document)
    {
        var response = await Http.GetAsync($"/api/document/{document.Id}/download");
        var bytes = await response.Content.ReadAsByteArrayAsync();
        // The saved name always ends in .pdf: "report" becomes "report.pdf" while "scan.pdf" stays
        // as is. The check is case-sensitive.
        var ext = document.Name.EndsWith(".pdf") ? string.Empty : ".pdf";
        await JsRuntime.InvokeVoidAsync("downloadFileFromStream", $"{document.Name}{ext}", new DotNetStreamReference(new MemoryStream(bytes)));
    }

    /// <summary>
    /// Loads recipients for the new-message box and stores them in recipients for the
    /// SelectedRecipientEmail lookup.
    /// </summary>
    private async Task LoadRecipients(ComboBoxReadEventArgs args)
    {
        var searchString = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();
        // Fewer than three typed characters skip the lookup and leave args.Data unset. For
        // example, "sm" loads nothing, while "smi" queries the API.
        if (searchString.IsNotNullOrEmpty() && searchString.Length >= 3)
        {
            recipients = await LoadRecipients(searchString);
            args.Data = recipients;
            args.Total = recipients.Count();
        }
        // Re-renders so the recipient box picks up the loaded data.
        StateHasChanged();
    }

    /// <summary>
    /// Same three-character rule as LoadRecipients, but the results go to responseRecipients for
    /// the reply box.
    /// </summary>
    private async Task LoadReplyRecipients(ComboBoxReadEventArgs args)
    {
        var searchString = ((FilterDescriptor)args.Request.Filters.FirstOrDefault())?.Value?.ToString();
        if (searchString.IsNotNullOrEmpty() && searchString.Length >= 3)
        {
            responseRecipients = await LoadRecipients(searchString.ToString());
            args.Data = responseRecipients;
            args.Total = responseRecipients.Count();
        }
        StateHasChanged();
    }

    /// <summary>
    /// Both recipient boxes share this query. It passes the search text and a take of 50 as
    /// parameters to the "recipients" list endpoint of the Message API.
    /// </summary>
    private async Task<IEnumerable<MessageUser>> LoadRecipients(string searchString)
    {
        return await ApiService.GetListAsync<Message, MessageUser>(
            new Dictionary<string, object> { { "searchString", searchString }, { "take", "50" } },
            "recipients");
    }

    /// <summary>
    /// Converts the picked document Id into a DocumentInfo on the message. An Id not found in the
    /// last search, such as a cleared value, removes the attachment. Before any search has run,
    /// nothing changes.
    /// </summary>
    private void SelectDocument(object selectedValue)
    {
        if (documents != null)
        {
            var item = documents.FirstOrDefault(d => d.Id == (string)selectedValue);
            Message.Document = item == null ? null : new DocumentInfo
            {
                Id = item.Id,
                DocType = new DocTypeInfo { Id = item.Type, Name = item.TypeName },
                Name = item.Name
            };
        }
    }

    /// <summary>
    /// Resolves the chosen email against responseRecipients; a value not in that list sets the
    /// recipient to null.
    /// </summary>
    private void SelectReplyRecipient(object selectedValue)
    {
        responseMessage.Recipient = responseRecipients?.FirstOrDefault(r => r.Email == (string)selectedValue);
    }

    /// <summary>
    /// Validates whichever form is active. On success the window closes before the save and
    /// MessageSent is raised afterwards. When validation fails and the active message has no
    /// recipient, missingRecipient is set to highlight the box.
    /// </summary>
    private async Task SaveMessage()
    {
        // In response mode only the draft form is validated; the original is shown read-only and
        // not rechecked.
        if (responseMode && messageResponseForm.EditContext.Validate())
        {
            // Replying to an unread message addressed to the current user also stores it as read,
            // before the reply itself is sent.
            if (CurrentUserIsRecipient && !Message.Read)
            {
                Message.Read = true;
                await ApiService.PutAsync(Message, null, true);
            }

            await CloseDialog();
            await ApiService.PutAsync(responseMessage, null, false);
            await MessageSent.InvokeAsync();
        }
        else if (!responseMode && messageForm.EditContext.Validate())
        {
            await CloseDialog();
            await ApiService.PutAsync(Message, null, false);
            await MessageSent.InvokeAsync();
        }
        else if (!responseMode && Message.Recipient == null)
        {
            // Only a missing recipient is flagged here; other validation failures are left to the
            // form's own validation messages.
            missingRecipient = true;
        }
        else if (responseMode && responseMessage.Recipient == null)
        {
            missingRecipient = true;
        }
    }

    /// <summary>
    /// Asks for confirmation, then marks the message archived and read and stores it through
    /// SaveMessage. Archive is hidden in response mode, so SaveMessage takes its non-response
    /// branch.
    /// </summary>
    private async Task ArchiveMessage()
    {
        // The window is hidden while the confirmation is open and shown again if the user
        // declines.
        await SetVisibility(false);
        var archive = await Dialogs.ConfirmAsync("Are you sure you want to archive this message?", "Confirm Archive");
        if (archive)
        {
            Message.Archived = true;
            Message.Read = true;
            await SaveMessage();
        }
        else
        {
            await SetVisibility(true);
        }

    }

    private async Task OpenMessageForward()
    {
        // A forward copies the member, document and authorization, and quotes the sender's address
        // above the original text. The recipient is left for the user to choose. InitialMessage
        // keeps pointing at the first message of a chain, falling back to a MessageInfo built from
        // this one. The Regex strips one leading two-letter prefix made of the letters R, E, F and
        // W followed by ": ", so "RE: Results" becomes "FW: Results".
        responseMessage = new()
        {
            InitialMessage = Message.InitialMessage ?? new MessageInfo(Message),
            Sender = CurrentUser,
            Subject = $"FW: {Regex.Replace(Message.Subject, $"^[REFW]{{2}}: ", "")}",
            Member = Message.Member,
            Document = Message.Document,
            Text = $"Message from '{Message.Sender.Email}':\r\n\r\n{Message.Text}",
            ServiceAuthorization = Message.ServiceAuthorization,
        };
        // Switching responseMode makes the next render add the response form.
        responseMode = true;
        // The short delay gives that render a chance to run so the text-area reference is captured
        // before focusing it.
        await Task.Delay(30);
        await messageResponseTextArea?.FocusAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Prepares a reply to the original sender, carrying over the member, document and
    /// authorization, with an empty text.
    /// </summary>
    private async Task OpenMessageReply()
    {
        // Seeding responseRecipients and the box value with the sender lets the reply box show and
        // resolve that person without a search, and missingRecipient is cleared.
        responseRecipients = new List<MessageUser>(1) { Message.Sender };
        responseRecipientSearchString = Message.Sender.Email;
        missingRecipient = false;
        responseMessage = new()
        {
            InitialMessage = Message.InitialMessage ?? new MessageInfo(Message),
            Sender = CurrentUser,
            Recipient = Message.Sender,
            Subject = $"RE: {Regex.Replace(Message.Subject, $"^[REFW]{{2}}: ", "")}",
            Member = Message.Member,
            Document = Message.Document,
            ServiceAuthorization = Message.ServiceAuthorization
        };

        responseMode = true;
        await Task.Delay(30);
        await messageResponseTextArea?.FocusAsync();
        StateHasChanged();
    }

    /// <summary>
    /// Closing an unread message addressed to the current user stores it as read and raises
    /// MessageSent; in every case the window then closes.
    /// </summary>
    private async Task MarkAsReadAndClose()
    {
        if (Message.Id != null && !Message.Read && CurrentUserIsRecipient)
        {
            Message.Read = true;
            await ApiService.PutAsync(Message, null, true);
            await MessageSent.InvokeAsync();
        }
        await CloseDialog();
    }

    /// <summary>
    /// Also leaves response mode, so reopening the window shows only the original message.
    /// </summary>
    private async Task CloseDialog()
    {
        await SetVisibility(false);
        responseMode = false;
    }

    private async Task SetVisibility(bool visible)
    {
        Visible = visible;
        await VisibleChanged.InvokeAsync(Visible);
    }
}
