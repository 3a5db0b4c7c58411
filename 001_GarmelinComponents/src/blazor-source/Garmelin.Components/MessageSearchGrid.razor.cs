/*
 * Shows a searchable, paged message list in a card, with filter inputs above a Telerik grid and a
 * MessageDialog for reading or writing a message. Every filter input writes into one shared
 * MessageParameters instance. The Search button, both checkboxes, a changed search text and a sent
 * message all call ReloadMessages, which goes back to page 1 and makes the grid call ReadMessages.
 * ReadMessages sends the shared instance to the API and passes the page of results to the grid.
 * Clicking a row loads the full message into the dialog, and the plus button opens the dialog with
 * a new message from CurrentUser.
 */
using System.Linq.Expressions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class MessageSearchGrid : MComponent
    {
        [Inject]
        IApiService ApiService { get; set; } = default!;
        /// <summary>
        /// CurrentUser supplies the sender of new messages, the time zone for dates, the email for
        /// the mine-only filter and the recipient check that bolds unread rows.
        /// </summary>
        [Parameter]
        public MessageUser CurrentUser { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Fits the page size to the browser height. Above 400 pixels it is floor((height −
            // 200) / 37), so 900 gives 700 / 37 ≈ 18.9 → 18 rows and 401 gives 5. At 400 or below
            // it is 5. This runs only once, so resizing later does not change it.
            parameters.Take = StateService.BrowserDimension.Height > 400 ? (int)Math.Floor((StateService.BrowserDimension.Height - 200) / 37d) : 5; 
        }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            // This runs on every parameter update, so the zone follows CurrentUser. An empty or
            // missing TimeZone falls back to the local zone. An id the system doesn't know makes
            // FindSystemTimeZoneById throw.
            if (!string.IsNullOrEmpty(CurrentUser?.TimeZone))
            {
                currentUserTimeZone = TimeZoneInfo.FindSystemTimeZoneById(CurrentUser.TimeZone);
            }
            else
            {
                currentUserTimeZone = TimeZoneInfo.Local;
            }
        }

        private TelerikGrid<MessageSearchModel> messageGrid = default!;
        /// <summary>
        /// Holds the shared filter state: the inputs write to it, the grid reads Take and
        /// CurrentPage from it, and ReadMessages sends all of it to the API, ordered newest first
        /// by creation date.
        /// </summary>
        private MessageParameters parameters = new MessageParameters()
        {
            OrderBy = "CreatedDate,desc"
        };

        private Message? selectedMessage;
        /// <summary>
        /// This starts as null, so the first OnChange always counts as a change and reloads, even
        /// for empty text.
        /// </summary>
        private string previousSearchString;
        /// <summary>
        /// Defaults to on, and its checkbox is enabled only for admin-level message access, so for
        /// other users ReadMessages always sends their email.
        /// </summary>
        private bool showMineOnly = true;
        private bool messageWindowVisible;
        private TimeZoneInfo currentUserTimeZone;

        /// <summary>
        /// The sequence numbers are fixed literals so that Blazor's diffing can match the same
        /// elements and components between renders; reusing or shifting them would break that
        /// matching.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header");
            builder.AddMarkupContent(4, "<span>Messages</span> ");
            builder.OpenComponent<TelerikButton>(5);
            // Search reloads with whatever filters are currently set. This is how date changes
            // take effect, since the date pickers have no reload callback.
            builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReloadMessages));
            builder.AddComponentParameter(7, "Class", "float-end");
            builder.AddComponentParameter(8, "Icon", SvgIcon.Search);
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(content => content.AddContent(10, "Search")));
            builder.CloseComponent();
            builder.AddMarkupContent(11, " ");
            builder.OpenComponent<MButton>(12);
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SelectNewMessage));
            builder.AddComponentParameter(14, "Icon", SvgIcon.Plus);
            builder.AddComponentParameter(15, "Class", "float-end");
            builder.AddComponentParameter(16, "Area", (SecureArea?)SecureArea.Messages);
            builder.AddComponentParameter(17, "Access", (AccessLevel?)AccessLevel.Create);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "card-body");
            builder.OpenElement(21, "div");

            builder.OpenComponent<TelerikTextBox>(22);
            builder.AddComponentParameter(23, "Class", "garmelin-textbox");
            // OnChange drives the reload, while ValueChanged only copies the text into
            // parameters.SearchString.
            builder.AddComponentParameter(24, "OnChange", EventCallback.Factory.Create<object>(this, OnSearchChange));
            builder.AddComponentParameter(25, "Width", "300px");
            builder.AddComponentParameter(26, "Placeholder", "search by name, subject, etc...");
            builder.AddComponentParameter(27, "Value", parameters.SearchString);
            builder.AddComponentParameter(28, "ValueChanged", EventCallback.Factory.Create<string>(this, value => parameters.SearchString = value));
            builder.AddComponentParameter(29, "ValueExpression", (Expression<Func<string>>)(() => parameters.SearchString));
            builder.CloseComponent();
            builder.AddMarkupContent(30, " ");

            builder.OpenComponent<TelerikDatePicker<DateTime?>>(31);
            builder.AddComponentParameter(32, "Class", "garmelin-datepicker");
            builder.AddComponentParameter(33, "Value", parameters.StartDate);
            builder.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => parameters.StartDate = value));
            builder.AddComponentParameter(35, "ValueExpression", (Expression<Func<DateTime?>>)(() => parameters.StartDate));
            builder.CloseComponent();
            builder.AddContent(36, " -");

            builder.OpenComponent<TelerikDatePicker<DateTime?>>(37);
            builder.AddComponentParameter(38, "Class", "garmelin-datepicker");
            builder.AddComponentParameter(39, "Value", parameters.EndDate);
            builder.AddComponentParameter(40, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => parameters.EndDate = value));
            builder.AddComponentParameter(41, "ValueExpression", (Expression<Func<DateTime?>>)(() => parameters.EndDate));
            builder.CloseComponent();
            builder.AddMarkupContent(42, " ");

            builder.OpenComponent<TelerikCheckBox<bool>>(43);
            builder.AddComponentParameter(44, "Id", "showArchivedCheckbox");
            // ValueChanged stores the flag in parameters and OnChange reloads. ReadMessages reads
            // the flag when the grid rebinds.
            builder.AddComponentParameter(45, "OnChange", EventCallback.Factory.Create<object>(this, ReloadMessages));
            builder.AddComponentParameter(46, "Value", parameters.IncludeArchived);
            builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => parameters.IncludeArchived = value));
            builder.AddComponentParameter(48, "ValueExpression", (Expression<Func<bool>>)(() => parameters.IncludeArchived));
            builder.CloseComponent();
            builder.AddMarkupContent(49, " <label for=\"showArchivedCheckbox\"> show archived</label> ");

            builder.OpenComponent<TelerikCheckBox<bool>>(50);
            builder.AddComponentParameter(51, "Id", "showMineOnly");
            builder.AddComponentParameter(52, "OnChange", EventCallback.Factory.Create<object>(this, ReloadMessages));
            // HasPermission is checked again on every render.
            builder.AddComponentParameter(53, "Enabled", StateService.HasPermission(SecureArea.Messages, AccessLevel.Admin));
            builder.AddComponentParameter(54, "Value", showMineOnly);
            builder.AddComponentParameter(55, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => showMineOnly = value));
            builder.AddComponentParameter(56, "ValueExpression", (Expression<Func<bool>>)(() => showMineOnly));
            builder.CloseComponent();
            builder.AddMarkupContent(57, " <label for=\"showMineOnly\"> show mine only</label>");

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<TelerikGrid<MessageSearchModel>>(58);
            builder.AddComponentParameter(59, "Size", ThemeConstants.Grid.Size.Small);
            builder.AddComponentParameter(60, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadMessages));
            builder.AddComponentParameter(61, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectMessage));
            builder.AddComponentParameter(62, "Pageable", true);
            // PageSize is the Take computed at initialization, so the grid's page size and the API
            // request size match.
            builder.AddComponentParameter(63, "PageSize", parameters.Take);
            builder.AddComponentParameter(64, "Class", "no-scroll");
            builder.AddComponentParameter(65, "OnRowRender", (Action<GridRowRenderEventArgs>)FormatRow);
            // Page and PageChanged keep parameters.CurrentPage in step with the pager, and
            // ReadMessages sends that page number.
            builder.AddComponentParameter(66, "Page", parameters.CurrentPage);
            builder.AddComponentParameter(67, "PageChanged", EventCallback.Factory.Create<int>(this, value => parameters.CurrentPage = value));
            builder.AddComponentParameter(68, "GridColumns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(69);
                columns.AddComponentParameter(70, "Title", "Sender");
                columns.AddComponentParameter(71, "Field", "Sender.Name");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(72);
                columns.AddComponentParameter(73, "Title", "Recipient");
                columns.AddComponentParameter(74, "Field", "Recipient.Name");
                // Shows the recipient's name and, only when BillingProviderName is non-null, adds
                // it in parentheses, as in "Name (Provider)". Recipient must not be null here.
                columns.AddComponentParameter(75, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var model = (MessageSearchModel)context;
                    cell.AddContent(76, model.Recipient.Name);
                    if (model.Recipient.BillingProviderName != null)
                    {
                        cell.AddContent(77, " (" + model.Recipient.BillingProviderName + ")");
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(78);
                columns.AddComponentParameter(79, "Title", "Subject");
                columns.AddComponentParameter(80, "Field", "Subject");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(81);
                columns.AddComponentParameter(82, "Title", "Member/Auth");
                columns.AddComponentParameter(83, "Field", "Member.FullName");
                columns.AddComponentParameter(84, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var model = (MessageSearchModel)context;
                    // A null Member prints nothing. The authorization's ToShortId form is added
                    // after " / " only when a ServiceAuthorization exists.
                    cell.AddContent(85, model.Member?.FullName);
                    if (model.ServiceAuthorization != null)
                    {
                        cell.AddContent(86, " / " + Garmelin.Models.Extensions.ToShortId(model.ServiceAuthorization.Id));
                    }
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(87);
                columns.AddComponentParameter(88, "Title", "Date");
                columns.AddComponentParameter(89, "Field", "CreatedDate");
                columns.AddComponentParameter(90, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var model = (MessageSearchModel)context;
                    // CreatedDate is treated as UTC and shown in currentUserTimeZone. A value
                    // whose Kind is Local would make ConvertTimeFromUtc throw.
                    cell.AddContent(91, TimeZoneInfo.ConvertTimeFromUtc(model.CreatedDate, currentUserTimeZone));
                }));
                columns.CloseComponent();
            }));
            // messageGrid is assigned here during rendering, so ReloadMessages can only call
            // Rebind after the grid has rendered.
            builder.AddComponentReferenceCapture(92, grid => messageGrid = (TelerikGrid<MessageSearchModel>)grid);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenComponent<MessageDialog>(93);
            builder.AddComponentParameter(94, "Message", selectedMessage);
            // After the dialog sends a message, the list reloads from page 1.
            builder.AddComponentParameter(95, "MessageSent", EventCallback.Factory.Create(this, ReloadMessages));
            builder.AddComponentParameter(96, "CurrentUser", CurrentUser);
            builder.AddComponentParameter(97, "Visible", messageWindowVisible);
            builder.AddComponentParameter(98, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => messageWindowVisible = value));
            builder.CloseComponent();
        }

        private void OnSearchChange(object value)
        {
            string searchValue = (string)value;
            // Skips the reload when the text equals the last handled value, so repeated OnChange
            // events for unchanged text don't run the query again.
            if (searchValue == previousSearchString)
                return;

            previousSearchString = searchValue;
            parameters.CurrentPage = 1;
            ReloadMessages();
        }

        private void ReloadMessages()
        {
            // Going back to page 1 avoids asking for a page beyond the end of a smaller result.
            // Rebind then makes the grid raise OnRead, which runs ReadMessages.
            parameters.CurrentPage = 1;
            messageGrid.Rebind();
        }

        private async Task ReadMessages(GridReadEventArgs args)
        {
            // The mine-only filter is applied at read time. It is cleared to null when the flag is
            // off or CurrentUser is null.
            parameters.MessageUserEmail = showMineOnly ? CurrentUser?.Email : null;
            // Filtering, paging and order all come from parameters, not from the grid's request in
            // args. args only receives the rows and the total that the pager uses.
            var results = await ApiService.SearchPagedAsync<Message, MessageSearchModel>(parameters);
            args.Data = results.Data;
            args.Total = results.TotalCount;
        }

        private async Task SelectMessage(GridRowClickEventArgs args)
        {
            var messageSearchModel = (MessageSearchModel)args.Item;
            // The row holds only a search summary, so the full Message is fetched by Id.
            // StateHasChanged then re-renders the dialog with the message and makes it visible.
            selectedMessage = await ApiService.GetAsync<Message>(messageSearchModel.Id!);
            messageWindowVisible = true;
            StateHasChanged();
        }

        private void SelectNewMessage()
        {
            // The dialog receives a new Message whose only set field is Sender.
            selectedMessage = new Message() { Sender = CurrentUser };
            messageWindowVisible = true;
            StateHasChanged();
        }

        private void FormatRow(GridRowRenderEventArgs args)
        {
            var model = (MessageSearchModel)args.Item;
            // Bolds a row only when it is unread and the current user is its recipient. The
            // recipient is matched by an exact, case-sensitive email comparison, and CurrentUser
            // must be set here.
            if (!model.Read && CurrentUser.Email == model.Recipient.Email)
            {
                args.Class = "bold-row";
            }
        }
    }
}
