/*
 * Renders the provider portal home page once security has loaded and the current user has a
 * primary billing provider. It shows a message grid, a hospital or service authorization grid and
 * a member list, each only when the user holds the matching permission. On initialization,
 * PopulateProperties captures the current user, sets the message search email and display time
 * zone, and loads members for the selected billing provider. The message grid fetches each page
 * through LoadMessages. Clicking a row or the new-message button fills selectedMessage and sets
 * messageWindowVisible to open MessageDialog, and a sent message rebinds the grid.
 */
using Garmelin.Common;
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;

namespace Garmelin.ProviderClientV2.Pages;

[Route("/")]
[Authorize("ProviderPortalUser")]
public class Index : ProviderBaseComponent, IDisposable
{

    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IApiService ApiService { get; set; }
    /// <summary>
    /// Stays null until LoadMembers runs, which happens only when the user has the MemberList
    /// permission.
    /// </summary>
    IEnumerable<MemberSearchModel> members;

    /// <summary>
    /// Shared paging state for the message grid: newest first, 10 per page. Take also sets the
    /// grid's PageSize, so the pager and the API request agree on page length.
    /// </summary>
    MessageParameters messageParameters = new()
    {
        OrderBy = $"{nameof(Message.CreatedDate)},desc",
        Take = 10
    };
    /// <summary>
    /// Filled by the component reference capture once the grid first renders. Until then it is
    /// null, which is why Refresh uses a null-conditional call.
    /// </summary>
    TelerikGrid<MessageSearchModel> messageGrid;
    Message selectedMessage;
    AuthenticatedProviderUser currentUser;
    /// <summary>
    /// Set in PopulateProperties and used to turn each message's UTC CreatedDate into the user's
    /// local date.
    /// </summary>
    TimeZoneInfo currentUserTimeZone;
    bool messageWindowVisible;

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Nothing renders until security is loaded, and a user without a primary billing provider
        // gets an empty page.
        if (StateService.SecurityIsLoaded())
        {
            if (StateService.CurrentUser?.PrimaryBillingProvider != null)
            {
                // Two-column layout: the left col-9 holds messages and authorizations, the right
                // col-3 holds the member list.
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "row g-3");
                __builder.OpenElement(2, "div");
                __builder.AddAttribute(3, "class", "col-9");

                if (StateService.HasPermission(SecureArea.Messages))
                {
                    __builder.OpenElement(4, "div");
                    __builder.AddAttribute(5, "class", "card");
                    __builder.OpenElement(6, "div");
                    __builder.OpenElement(7, "div");
                    __builder.OpenComponent<TelerikGrid<MessageSearchModel>>(8);
                    __builder.AddAttribute(9, "Size", "ThemeConstants.Grid.Size.Small");
                    __builder.AddAttribute(10, "Pageable", true);
                    __builder.AddAttribute(11, "PageSize", messageParameters.Take);
                    __builder.AddAttribute(12, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectMessage));
                    // With OnRead and no Data, the grid asks LoadMessages for every page. That
                    // method ignores the grid's request and sends messageParameters instead.
                    __builder.AddAttribute(13, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, LoadMessages));
                    __builder.AddAttribute(14, "OnRowRender", (Action<GridRowRenderEventArgs>)FormatMessageRow);
                    __builder.AddAttribute(15, "Class", "no-scroll no-headers-grid");
                    // Page and PageChanged keep messageParameters.CurrentPage in step with the
                    // pager, and that is the page number LoadMessages sends to the API.
                    __builder.AddAttribute(16, "Page", messageParameters.CurrentPage);
                    __builder.AddAttribute(17, "PageChanged", EventCallback.Factory.Create<int>(this, (int newPage) => messageParameters.CurrentPage = newPage));
                    __builder.AddAttribute(18, "GridToolBarTemplate", (RenderFragment)(toolbarBuilder =>
                    {
                        toolbarBuilder.AddMarkupContent(19, "<span style=\"font-weight: 700;color: #7ea700;\">My Messages</span>\n<span class=\"k-toolbar-spacer\"></span>\n");
                        toolbarBuilder.OpenComponent<TelerikButton>(20);
                        toolbarBuilder.AddAttribute(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewMessage));
                        toolbarBuilder.AddAttribute(22, "Icon", (object)SvgIcon.Plus);
                        toolbarBuilder.AddAttribute(23, "Title", "New Message");
                        toolbarBuilder.CloseComponent();
                        toolbarBuilder.OpenComponent<TelerikButton>(24);
                        // Message History leaves this page for the messagesearch route rather than
                        // opening a dialog.
                        toolbarBuilder.AddAttribute(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavManager.NavigateTo("messagesearch")));
                        toolbarBuilder.AddAttribute(26, "Icon", (object)SvgIcon.Clock);
                        toolbarBuilder.AddAttribute(27, "Title", "Message History");
                        toolbarBuilder.CloseComponent();
                    }));
                    __builder.AddAttribute(28, "GridColumns", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(29);
                        columnsBuilder.AddAttribute(30, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var message = (MessageSearchModel)context;
                            templateBuilder.AddContent(31, message.Sender.Name);
                            templateBuilder.AddMarkupContent(32, "<br>");
                            templateBuilder.AddContent(33, message.Subject);
                        }));
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(34);
                        columnsBuilder.AddAttribute(35, "Width", "75px");
                        columnsBuilder.AddAttribute(36, "TextAlign", (ColumnTextAlign?)ColumnTextAlign.Center);
                        columnsBuilder.AddAttribute(37, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var message = (MessageSearchModel)context;
                            // Shows only the local date. For example, a message created at 03:00
                            // UTC for a user five hours behind UTC shows the previous day.
                            templateBuilder.AddContent(38, TimeZoneInfo.ConvertTimeFromUtc(message.CreatedDate, currentUserTimeZone).ToString("M/d/yy"));
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    __builder.AddComponentReferenceCapture(39, grid => messageGrid = (TelerikGrid<MessageSearchModel>)grid);
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();

                    // The dialog sits inside the Messages permission block, so it exists only
                    // alongside the grid. MessageSent rebinds the grid so a sent message appears
                    // without a page reload.
                    __builder.OpenComponent<MessageDialog>(40);
                    __builder.AddAttribute(41, "Message", selectedMessage);
                    __builder.AddAttribute(42, "MessageSent", EventCallback.Factory.Create(this, () => messageGrid.Rebind()));
                    __builder.AddAttribute(43, "CurrentUser", (MessageUser)currentUser);
                    __builder.AddAttribute(44, "Visible", messageWindowVisible);
                    __builder.AddAttribute(45, "VisibleChanged", EventCallback.Factory.Create<bool>(this, (bool newValue) => messageWindowVisible = newValue));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                }

                // This spacer is emitted whatever permissions the user has.
                __builder.AddMarkupContent(46, "<div style=\"height:15px;\"></div>");

                if (StateService.HasPermission(SecureArea.HospitalAuthorizations))
                {
                    // When Settings.IsPace() is true, AuthProviderGrid is shown on its own.
                    // Otherwise ServiceAuthProviderGrid receives currentUser as a cascading value
                    // and starts on the "Requested or Changed" filter.
                    if (StateService.Settings.IsPace())
                    {
                        __builder.OpenElement(47, "div");
                        __builder.AddAttribute(48, "class", "card");
                        __builder.OpenComponent<AuthProviderGrid>(49);
                        __builder.CloseComponent();
                        __builder.CloseElement();
                    }
                    else
                    {
                        __builder.OpenComponent<CascadingValue<AuthenticatedProviderUser>>(50);
                        __builder.AddAttribute(51, "Value", currentUser);
                        __builder.AddAttribute(52, "ChildContent", (RenderFragment)(childBuilder =>
                        {
                            childBuilder.OpenComponent<ServiceAuthProviderGrid>(53);
                            childBuilder.AddAttribute(54, "SelectedFilter", "Requested or Changed");
                            childBuilder.CloseComponent();
                        }));
                        __builder.CloseComponent();
                    }
                }
                // Closes the col-9 column.
                __builder.CloseElement();

                __builder.OpenElement(55, "div");
                __builder.AddAttribute(56, "class", "col-3");
                if (StateService.HasPermission(SecureArea.MemberList))
                {
                    __builder.OpenElement(57, "div");
                    __builder.AddAttribute(58, "class", "card");
                    __builder.OpenElement(59, "div");
                    __builder.OpenComponent<TelerikGrid<MemberSearchModel>>(60);
                    // The member grid is bound to the in-memory members list, so its sorting,
                    // paging and search box work over that list without further API calls.
                    __builder.AddAttribute(61, "Data", members);
                    __builder.AddAttribute(62, "Size", "ThemeConstants.Grid.Size.Small");
                    __builder.AddAttribute(63, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectMember));
                    __builder.AddAttribute(64, "Class", "no-scroll");
                    __builder.AddAttribute(65, "Sortable", true);
                    __builder.AddAttribute(66, "Pageable", true);
                    __builder.AddAttribute(67, "PageSize", 15);
                    // The initial state sorts members by FullNameLastFirst ascending, so the list
                    // opens alphabetized by last name.
                    __builder.AddAttribute(68, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<MemberSearchModel>>(this,
                        (GridStateEventArgs<MemberSearchModel> args) => TelerikHelpers.SetInitialGridSort(args, new SortDescriptor(nameof(MemberSearchModel.FullNameLastFirst), ListSortDirection.Ascending))));
                    __builder.AddAttribute(69, "GridSettings", (RenderFragment)(settingsBuilder =>
                    {
                        settingsBuilder.OpenComponent<GridPagerSettings>(70);
                        // Limits the pager to two page-number buttons.
                        settingsBuilder.AddAttribute(71, "ButtonCount", 2);
                        settingsBuilder.CloseComponent();
                    }));
                    __builder.AddAttribute(72, "GridToolBarTemplate", (RenderFragment)(toolbarBuilder =>
                    {
                        toolbarBuilder.AddMarkupContent(73, "<span style=\"font-weight: 700;color: #7ea700;\">Members</span>\n<span class=\"k-toolbar-spacer\"></span>\n");
                        toolbarBuilder.OpenComponent<GridSearchBox>(74);
                        toolbarBuilder.AddAttribute(75, "Class", "grid-search-box garmelin-textbox");
                        toolbarBuilder.CloseComponent();
                    }));
                    __builder.AddAttribute(76, "GridColumns", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(77);
                        columnsBuilder.AddAttribute(78, "Field", nameof(MemberSearchModel.ExternalMemberId));
                        columnsBuilder.AddAttribute(79, "Title", "ID");
                        columnsBuilder.AddAttribute(80, "Width", "70px");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(81);
                        columnsBuilder.AddAttribute(82, "Field", nameof(MemberSearchModel.FullNameLastFirst));
                        columnsBuilder.AddAttribute(83, "Title", "Name");
                        columnsBuilder.CloseComponent();
                    }));
                    __builder.CloseComponent();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
            }
        }
    }


    /// <summary>
    /// PopulateProperties runs only when a current user exists. Otherwise currentUser, the time
    /// zone and members stay unset, and the base initialization still runs.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        if (StateService?.CurrentUser != null)
        {
            await PopulateProperties();
        }
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Reloads user-dependent state; both OnInitializedAsync and Refresh call it. currentUser must
    /// be assigned first because the email and time zone come from it.
    /// </summary>
    public async Task PopulateProperties()
    {
        currentUser = StateService.CurrentUser;
        messageParameters.MessageUserEmail = currentUser?.Username ?? string.Empty;
        // An empty or null TimeZone falls back to the server's local zone. An id unknown to the
        // system makes FindSystemTimeZoneById throw TimeZoneNotFoundException.
        currentUserTimeZone = !string.IsNullOrEmpty(currentUser.TimeZone) ? TimeZoneInfo.FindSystemTimeZoneById(currentUser.TimeZone) : TimeZoneInfo.Local;

        if (StateService.HasPermission(SecureArea.MemberList) )
        {
            await LoadMembers();
        }
    }

    /// <summary>
    /// Re-reads the user and members, then rebinds the message grid so OnRead fetches the current
    /// page again before the page re-renders.
    /// </summary>
    public override async Task Refresh()
    {
        await PopulateProperties();
        messageGrid?.Rebind();
        StateHasChanged();
    }

    protected async Task LoadMembers()
    {
        // Queries members through the "ByBillingProvider" route, keyed by SelectedBillingProvider,
        // which is a different property from the PrimaryBillingProvider checked during rendering.
        var r = await ApiService.GetListAsync<Member, MemberSearchModel>(
            new Dictionary<string, object>() { { "billingProviderId", StateService.SelectedBillingProvider.Id } }, "ByBillingProvider");

        members = r;
        // A re-render is requested because the member grid's Data is a plain field that Blazor
        // does not watch.
        StateHasChanged();
    }

    private void SelectMember(GridRowClickEventArgs args)
    {
        var item = (MemberSearchModel)args.Item;
        // Opens the member detail page for the clicked row's Id.
        NavManager.NavigateTo($"memberDetail/{item.Id}");
    }

    private async Task LoadMessages(GridReadEventArgs args)
    {
        // Set on every read so the search always matches the current user. MessageUserEmail, set
        // in PopulateProperties, travels in the same parameters object.
        messageParameters.RecipientEmail = currentUser.Username;

        var results = await ApiService.SearchPagedAsync<Message, MessageSearchModel>(messageParameters);
        // The grid shows Data as the current page and uses TotalCount to size the pager.
        args.Data = results.Data;
        args.Total = results.TotalCount;
        StateHasChanged();
    }

    private void SelectNewMessage()
    {
        // A new message starts with only the sender filled in, and MessageDialog fills the rest.
        var sender = new MessageUser(currentUser);
        selectedMessage =
            new()
            {
                Sender = sender
            };
        messageWindowVisible = true;
    }

    private async Task SelectMessage(GridRowClickEventArgs args)
    {
        var item = (MessageSearchModel)args.Item;
        var id = item.Id;
        // Grid rows hold only MessageSearchModel, so the full Message is fetched by id before the
        // dialog opens. StateHasChanged after the await makes the dialog appear.
        selectedMessage = await ApiService.GetAsync<Message>(id);
        messageWindowVisible = true;
        StateHasChanged();
    }

    private void FormatMessageRow(GridRowRenderEventArgs args)
    {
        var message = (MessageSearchModel)args.Item;
        // Bolds only unread messages addressed to the current user. Messages the user sent stay
        // plain even when the recipient has not read them.
        if (!message.Read && currentUser.Username == message.Recipient.Email)
        {
            args.Class = "bold-row";
        }
    }
}
