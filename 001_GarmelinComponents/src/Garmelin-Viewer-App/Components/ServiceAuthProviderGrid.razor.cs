using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Garmelin.Models.ViewModels;
using Garmelin.Models;
using Garmelin.Services;
using Garmelin.Common.Extensions;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.SvgIcons;
using Microsoft.Extensions.Configuration;
using System.Linq.Expressions;


namespace Garmelin.Components
{
    public class ServiceAuthProviderGrid : MComponent, IDisposable
    {
        [CascadingParameter]
        public DialogFactory Dialogs { get; set; }

        [CascadingParameter]
        public AuthenticatedProviderUser CurrentUser { get; set; }

        [CascadingParameter]
        public Member Member { get; set; }

        [Parameter]
        public bool ShowHeader { get; set; } = true;

        [Parameter]
        public string SelectedFilter { get; set; } = "All";

        IEnumerable<ServiceAuthorizationProviderModel> authorizations = Enumerable.Empty<ServiceAuthorizationProviderModel>();

        string[] filters = { "Requested or Changed", "All", "Requested", "Changed" };

        IEnumerable<ServiceAuthorizationProviderModel> FilteredAuthorizations
        {
            get
            {
                switch(SelectedFilter)
                {
                    case "Requested or Changed":
                        return authorizations.Where(a => a.LatestApprovedFrequency.ProviderStatus == ProviderAuthStatus.Requested || a.LatestApprovedFrequency.ProviderStatus == ProviderAuthStatus.Changed);
                    case "Requested":
                        return authorizations.Where(a => a.LatestApprovedFrequency.ProviderStatus == ProviderAuthStatus.Requested);
                    case "Changed":
                        return authorizations.Where(a => a.LatestApprovedFrequency.ProviderStatus == ProviderAuthStatus.Changed);
                    default:
                        return authorizations;
                }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikGrid<ServiceAuthorizationProviderModel>>(0);
            builder.AddComponentParameter(1, "Data", FilteredAuthorizations);
            builder.AddComponentParameter(2, "Size", ThemeConstants.Grid.Size.Small);
            builder.AddComponentParameter(3, "Pageable", true);
            builder.AddComponentParameter(4, "Sortable", true);
            builder.AddComponentParameter(5, "PageSize", 10);
            builder.AddComponentParameter(6, "OnRowClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, SelectAuthorization));
            builder.AddComponentParameter(7, "Class", "no-scroll");
            builder.AddComponentParameter(8, "GridToolBarTemplate", (RenderFragment)RenderToolBar);
            builder.AddComponentParameter(9, "GridColumns", (RenderFragment)RenderColumns);
            builder.CloseComponent();

            builder.OpenComponent<TelerikWindow>(10);
            builder.AddComponentParameter(11, "Centered", true);
            builder.AddComponentParameter(12, "Visible", windowVisible);
            builder.AddComponentParameter(13, "Modal", true);
            builder.AddComponentParameter(14, "Draggable", false);
            builder.AddComponentParameter(15, "Width", "900px");
            builder.AddComponentParameter(16, "Height", "100%");
            builder.AddComponentParameter(17, "WindowTitle", (RenderFragment)(b => b.AddContent(0, "Service Authorization")));
            builder.AddComponentParameter(18, "WindowActions", (RenderFragment)RenderWindowActions);
            builder.AddComponentParameter(19, "WindowContent", (RenderFragment)RenderWindowContent);
            builder.CloseComponent();

            builder.OpenComponent<MessageDialog>(20);
            builder.AddComponentParameter(21, "Message", message);
            builder.AddComponentParameter(22, "DocumentAttachmentEnabled", false);
            builder.AddComponentParameter(23, "CurrentUser", (MessageUser)CurrentUser);
            builder.AddComponentParameter(24, "Visible", messageWindowVisible);
            builder.AddComponentParameter(25, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => messageWindowVisible = value));
            builder.CloseComponent();
        }

        void RenderToolBar(RenderTreeBuilder builder)
        {
            if (ShowHeader)
            {
                builder.AddMarkupContent(0, "<span style=\"font-weight: 700;color: #7ea700;\">Service Authorizations</span>");
            }
            builder.AddMarkupContent(1, "<span class=\"k-toolbar-spacer\"></span> ");
            builder.OpenComponent<GridSearchBox>(2);
            builder.AddComponentParameter(3, "Class", "grid-search-box garmelin-textbox");
            builder.CloseComponent();
            builder.OpenComponent<TelerikDropDownList<string, string>>(4);
            builder.AddComponentParameter(5, "Class", "garmelin-dropdownlist");
            builder.AddComponentParameter(6, "Data", filters);
            builder.AddComponentParameter(7, "Width", "165px");
            builder.AddComponentParameter(8, "Value", SelectedFilter);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedFilter = value));
            builder.AddComponentParameter(10, "ValueExpression", (Expression<Func<string>>)(() => SelectedFilter));
            builder.CloseComponent();
        }

        void RenderColumns(RenderTreeBuilder builder)
        {
            AddColumn(builder, 0, "Member.LastName", "Member (ID)", "165px",
                context => b => b.AddContent(0, ((ServiceAuthorizationProviderModel)context).Member.FormatFullNameLastFirstId()));

            AddColumn(builder, 1, "ServiceDisplay", "Service", null, context => b =>
            {
                var a = (ServiceAuthorizationProviderModel)context;
                b.OpenElement(0, "span");
                b.AddContent(1, a.ServiceDisplay);
                b.AddMarkupContent(2, "<br>");
                b.AddContent(3, a.ProviderName);
                b.CloseElement();
            });

            AddColumn(builder, 2, "", "Frequency", null, context => b =>
            {
                var a = (ServiceAuthorizationProviderModel)context;
                b.OpenElement(0, "span");
                b.AddContent(1, a.LatestApprovedFrequency.GetFrequencyDisplay());
                b.CloseElement();
            });

            AddColumn(builder, 3, "StartDate", "Dates", "85px", context => b =>
            {
                var a = (ServiceAuthorizationProviderModel)context;
                b.OpenElement(0, "span");
                b.AddContent(1, a.StartDate.ToShortDateString());
                b.AddMarkupContent(2, " ><br>");
                b.AddContent(3, a.StopDate.ToShortDateString());
                b.CloseElement();
            });

            AddColumn(builder, 4, "Id", "Auth #", "65px",
                context => b => b.AddContent(0, ((ServiceAuthorizationProviderModel)context).AuthorizationNumber));

            AddColumn(builder, 5, "LatestApprovedFrequency.Change", "Change", "85px",
                context => b => b.AddContent(0, ((ServiceAuthorizationProviderModel)context).LatestApprovedFrequency.Change.GetDisplayName(false)));

            AddColumn(builder, 6, "LatestApprovedFrequency.ProviderStatus", "Status", "80px",
                context => b => b.AddContent(0, ((ServiceAuthorizationProviderModel)context).LatestApprovedFrequency.ProviderStatus.GetDisplayName(false)));
        }

        static void AddColumn(RenderTreeBuilder builder, int sequence, string field, string title, string width, RenderFragment<object> template)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", field);
            builder.AddComponentParameter(2, "Title", title);
            if (width != null)
            {
                builder.AddComponentParameter(3, "Width", width);
            }
            builder.AddComponentParameter(4, "Template", template);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        static void AddStackedField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<StackedField>(0);
            if (label != null)
            {
                builder.AddComponentParameter(1, "Label", label);
            }
            builder.AddComponentParameter(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        void RenderWindowActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<WindowAction>(0);
            builder.AddComponentParameter(1, "Icon", SvgIcon.Print);
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PrintSelectedServiceAuthorization));
            builder.CloseComponent();
            builder.OpenComponent<WindowAction>(3);
            builder.AddComponentParameter(4, "Name", "Close");
            builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseWindow));
            builder.CloseComponent();
        }

        void RenderWindowContent(RenderTreeBuilder builder)
        {
            if (selectedAuth == null)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-8");
            AddStackedField(builder, 4, "Auth #", b => b.AddContent(0, selectedAuth.AuthorizationNumber));
            AddStackedField(builder, 5, "Service", b => b.AddContent(0, selectedAuth.CodeRange?.Display));
            AddStackedField(builder, 6, "Service Code", b => b.AddContent(0, selectedAuth.CodeRange?.ProcedureCodeStart));
            AddStackedField(builder, 7, "Modifier", b => b.AddContent(0, selectedAuth.CodeRange?.Modifier));
            AddStackedField(builder, 8, "Standard Remark", b => b.AddContent(0, selectedAuth.LatestApprovedFrequency()?.StandardizedRemark?.Code));
            AddStackedField(builder, 9, "Provider", b => b.AddContent(0, selectedAuth.Provider.Name));
            AddStackedField(builder, 10, "Frequency", RenderFrequency);
            AddStackedField(builder, 11, "Start Date", b => b.AddContent(0, selectedAuth.StartDate.ToShortDateString()));
            AddStackedField(builder, 12, "Status", RenderStatus);
            AddStackedField(builder, 13, null, RenderActions);
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-4");
            AddStackedField(builder, 16, "Member", RenderMember);
            AddStackedField(builder, 17, "Member ID", b => b.AddContent(0, selectedAuth.Member.ExternalMemberId));
            AddStackedField(builder, 18, "Member Home Address", RenderMemberAddress);
            AddStackedField(builder, 19, "Care Team", RenderCareTeam);
            AddStackedField(builder, 20, "DOB / Service Level", RenderBirthDateAndServiceLevel);
            AddStackedField(builder, 21, "Plan Enrollment", RenderPlanEnrollment);
            AddStackedField(builder, 22, "Notes", b => b.AddContent(0, selectedAuth.LatestApprovedFrequency().Notes));
            builder.CloseElement();

            builder.CloseElement();
        }

        void RenderFrequency(RenderTreeBuilder builder)
        {
            if (selectedAuth.Frequency.Count(f => f.Status == FrequencyStatus.Approved) > 1)
            {
                builder.OpenComponent<TelerikGrid<AuthorizationFrequency>>(0);
                builder.AddComponentParameter(1, "Data", selectedAuth.Frequency.Where(f => f.Status == FrequencyStatus.Approved));
                builder.AddComponentParameter(2, "Size", ThemeConstants.Grid.Size.Small);
                builder.AddComponentParameter(3, "Pageable", false);
                builder.AddComponentParameter(4, "Class", "no-scroll");
                builder.AddComponentParameter(5, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<AuthorizationFrequency>>(this,
                    args => TelerikHelpers.SetInitialGridSort(args, new SortDescriptor("EffectiveDate", ListSortDirection.Descending))));
                builder.AddComponentParameter(6, "GridColumns", (RenderFragment)RenderFrequencyColumns);
                builder.CloseComponent();
                return;
            }

            var latest = selectedAuth.LatestApprovedFrequency();
            builder.AddContent(7, latest.GetFrequencyDisplay());
            builder.AddMarkupContent(8, "<br>");
            builder.AddContent(9, latest.CostPerUnit.ToString("C"));
            builder.AddContent(10, " per ");
            builder.AddContent(11, selectedAuth.CodeRange.UnitDefinition.GetDisplayName(false));
        }

        void RenderFrequencyColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddComponentParameter(1, "Field", "EffectiveDate");
            builder.AddComponentParameter(2, "Title", "Effective");
            builder.AddComponentParameter(3, "Width", "85px");
            builder.AddComponentParameter(4, "DisplayFormat", "{0:MM/dd/yyyy}");
            builder.CloseComponent();

            AddColumn(builder, 5, "Change", "Change", "85px",
                context => b => b.AddContent(0, (context as AuthorizationFrequency).Change.GetDisplayName(false)));

            AddColumn(builder, 6, "InputUnitCount", "Frequency", null, context => b =>
            {
                var frequency = (AuthorizationFrequency)context;
                b.AddContent(0, frequency.GetFrequencyDisplay());
                b.AddMarkupContent(1, "<br>");
                b.AddContent(2, frequency.CostPerUnit.ToString("C"));
                b.AddContent(3, " per ");
                b.AddContent(4, selectedAuth.CodeRange.UnitDefinition.GetDisplayName(false));
            });

            AddColumn(builder, 7, "InputUnitCount", "Provider Status", null, context => b =>
            {
                var frequency = context as AuthorizationFrequency;
                b.AddContent(0, frequency.ProviderStatus.GetDisplayName(false));
                if (frequency.ProviderStatus == ProviderAuthStatus.Accepted || frequency.ProviderStatus == ProviderAuthStatus.Declined)
                {
                    b.OpenElement(1, "span");
                    b.AddContent(2, " by ");
                    b.AddContent(3, frequency.ProviderStatusApprovedUser);
                    b.AddContent(4, " on ");
                    b.AddContent(5, CurrentUser.UtcToLocalTime(frequency.ProviderStatusApprovedDate));
                    b.CloseElement();
                }
            });
        }

        void RenderStatus(RenderTreeBuilder builder)
        {
            var latest = selectedAuth.LatestApprovedFrequency();
            builder.AddContent(0, latest.ProviderStatus);
            if (latest.ProviderStatus == ProviderAuthStatus.Accepted)
            {
                builder.OpenElement(1, "span");
                builder.AddContent(2, " by ");
                builder.AddContent(3, latest.ProviderStatusApprovedUser);
                builder.AddContent(4, " on ");
                builder.AddContent(5, CurrentUser.UtcToLocalTime(latest.ProviderStatusApprovedDate));
                builder.CloseElement();
            }
        }

        void RenderActions(RenderTreeBuilder builder)
        {
            var status = selectedAuth.LatestApprovedFrequency().ProviderStatus;
            if (status != ProviderAuthStatus.Requested && status != ProviderAuthStatus.Pending && status != ProviderAuthStatus.Changed)
            {
                return;
            }

            builder.OpenComponent<MButton>(0);
            builder.AddComponentParameter(1, "Icon", SvgIcon.Check);
            builder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Accept));
            builder.AddComponentParameter(3, "Primary", true);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Accept")));
            builder.CloseComponent();

            builder.OpenComponent<MButton>(5);
            builder.AddComponentParameter(6, "Icon", SvgIcon.Cancel);
            builder.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Decline));
            builder.AddComponentParameter(8, "Class", "danger");
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Decline")));
            builder.CloseComponent();

            builder.OpenComponent<MButton>(10);
            builder.AddComponentParameter(11, "Icon", SvgIcon.Envelop);
            builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenMessageWindow));
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(b => b.AddContent(0, "Send Message")));
            builder.CloseComponent();
        }

        void RenderMember(RenderTreeBuilder builder)
        {
            builder.AddContent(0, selectedAuth.Member.FormatFullName());
            if (selectedAuth.LatestApprovedFrequency().ProviderStatus == ProviderAuthStatus.Accepted)
            {
                builder.OpenElement(1, "a");
                builder.AddAttribute(2, "href", "memberDetail/" + selectedAuth.Member.Id);
                builder.OpenComponent<TelerikButton>(3);
                builder.AddComponentParameter(4, "Icon", SvgIcon.HyperlinkOpenSm);
                builder.AddComponentParameter(5, "Class", "borderless-icon-button");
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        void RenderMemberAddress(RenderTreeBuilder builder)
        {
            var address = selectedMember?.Addresses?.Current(a => a.Type == Address.AddressType.Home).FirstOrDefault(a => a.Type == Address.AddressType.Home);
            builder.OpenElement(0, "div");
            builder.AddContent(1, address?.SummaryLineOne());
            builder.CloseElement();
            builder.AddContent(2, address?.SummaryLineTwo());
            if (selectedMember != null)
            {
                builder.OpenElement(3, "div");
                builder.AddContent(4, selectedMember.Phone1.FormatAsPhone(selectedMember.Phone1Type));
                builder.CloseElement();
                builder.OpenElement(5, "div");
                builder.AddContent(6, selectedMember.Phone2.FormatAsPhone(selectedMember.Phone2Type));
                builder.CloseElement();
                builder.OpenElement(7, "div");
                builder.AddContent(8, selectedMember.Phone3.FormatAsPhone(selectedMember.Phone3Type));
                builder.CloseElement();
            }
        }

        void RenderCareTeam(RenderTreeBuilder builder)
        {
            var enrollment = selectedMember.Enrollments.Active(null).FirstOrDefault(e => e.BenefitPlan.Id == selectedAuth.BenefitPlan.Id);
            var assignedUsers = enrollment?.AssignedUsers?.Current();
            if (assignedUsers == null)
            {
                return;
            }

            foreach (var assignedUser in assignedUsers)
            {
                builder.OpenElement(0, "div");
                builder.AddContent(1, assignedUser.User?.Name);
                builder.AddContent(2, " (");
                builder.AddContent(3, assignedUser.Role);
                builder.AddContent(4, ") ");
                builder.CloseElement();
            }
        }

        void RenderBirthDateAndServiceLevel(RenderTreeBuilder builder)
        {
            builder.AddContent(0, selectedMember?.BirthDate.ToShortDateString());
            builder.AddContent(1, " / ");
            builder.AddContent(2, selectedMember?.ServiceLevel);
        }

        void RenderPlanEnrollment(RenderTreeBuilder builder)
        {
            var planNames = selectedMember?.Enrollments?.Active(null).Select(p => p.BenefitPlan.Name) ?? Enumerable.Empty<string>();
            builder.AddContent(0, string.Join(", ", planNames));
        }

        protected override async Task OnInitializedAsync()
        {
            await LoadAuthorizations();
            StateService.OnChangeAsync += LoadAuthorizations;
            await base.OnInitializedAsync();
        }

        public new void Dispose()
        {
            StateService.OnChangeAsync -= LoadAuthorizations;
            base.Dispose();
        }

        async Task SelectAuthorization(GridRowClickEventArgs args)
        {
            var authorization = (ServiceAuthorizationProviderModel)args.Item;
            selectedAuth = await ApiService.GetAsync<ServiceAuthorization>(authorization.Id);
            selectedMember = await ApiService.GetAsync<Member>(authorization.Member.Id);
            windowVisible = true;
        }

        void CloseWindow()
        {
            windowVisible = false;
            selectedAuth = null;
            selectedMember = null;
        }

        [Inject]
        IJSRuntime JsRuntime { get; set; }

        ServiceAuthorization selectedAuth = null;

        Member selectedMember = null;

        [Inject]
        private IProviderAuthenticationService ProviderAuthenticationService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }

        private Message message;
        private bool windowVisible = false;
        private bool messageWindowVisible = false;

        [Inject]
        private IApiService ApiService { get; set; }

        async Task Accept()
        {
            windowVisible = false;
            var result = await Dialogs.ConfirmAsync($"Are you sure you want to Accept? {Configuration["Legal:AcceptNewService"]}", "Accept Service Authorization");
            if (result)
            {

                await ApiService.PostAsync<ServiceAuthorization>("acceptdecline", new Dictionary<string, string>() {
                { "id", selectedAuth.Id},
                { "accept", "true" }
            });

                await LoadAuthorizations();
                CloseWindow();
            }
            else
            {
                windowVisible = true;
            }

        }

        async Task Decline()
        {
            windowVisible = false;
            var result = await Dialogs.ConfirmAsync($"Are you sure you want to Decline? {Configuration["Legal:DeclineNewService"]}", "Decline Service Authorization");
            if (result)
            {
                await ApiService.PostAsync<ServiceAuthorization>("acceptdecline", new Dictionary<string, string>() {
                { "id", selectedAuth.Id},
                { "accept", "false" }
            });

                await LoadAuthorizations();
                CloseWindow();
            }
            else
            {
                windowVisible = true;
            }
        }

        void OpenMessageWindow()
        {
            BillingProviderInfo activeBp = StateService.SelectedBillingProvider;
            message = new Message()
            {
                Member = selectedAuth.Member,
                ServiceAuthorization = (ServiceAuthorizationInfo)selectedAuth,
                Sender = new MessageUser(CurrentUser)
            };

            windowVisible = false;
            messageWindowVisible = true;
        }

        async Task LoadAuthorizations()
        {
            authorizations = await ApiService.GetListAsync<ServiceAuthorization, ServiceAuthorizationProviderModel>(new Dictionary<string, object>
            {
                { "billingProviderId", StateService.SelectedBillingProvider.Id },
                { "memberId", Member?.Id }
            });
        }

        async Task PrintSelectedServiceAuthorization()
        {
            await JsRuntime.InvokeVoidAsync("blazorOpen", $"print?Type=serviceauthorization&Id={selectedAuth.Id}");
        }
    }

}
