/*
 * Shows the authorization linked to a record and lets the user pick another one in a modal window,
 * handing the choice back to the parent through a two-way binding. Opening the window runs two
 * searches: pending authorizations and service authorizations for the member. It merges their
 * results into one dropdown list and puts the current authorization at the front when neither
 * search returned it. Saving builds a new AuthorizationInfo, raises AuthorizationChanged and then
 * AuthorizationChangedCallback, and hides the window. The button beside the number either shows an
 * AuthorizationDialog for group authorizations, with the member passed down as a cascading value,
 * or passes a service authorization detail path to a JavaScript function.
 */
using Garmelin.Common;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class AuthorizationSelect : ComponentBase
    {
        /// <summary>
        /// Dropdown value while the window is open; OpenWindow seeds it from Authorization.Id, and
        /// only SaveAuthorization copies it back, so closing without saving discards the change.
        /// </summary>
        private string selectedAuthorizationId;
        /// <summary>
        /// A deferred LINQ query built in OpenWindow, so each enumeration rebuilds its models; it
        /// stays null until the window is first opened.
        /// </summary>
        private IEnumerable<AuthorizationSelectionModel> authorizationSelections;
        /// <summary>
        /// Drives the window's Visible parameter and is written back by VisibleChanged, so closing
        /// from the window itself is remembered on the next render.
        /// </summary>
        private bool windowVisible;
        /// <summary>
        /// While non-null, an AuthorizationDialog is rendered; NavigateToAuthorization sets it and
        /// AuthDialogClosed clears it.
        /// </summary>
        private Authorization selectedAuthorization;
        /// <summary>
        /// Cascaded to the dialog; null when MemberId is null.
        /// </summary>
        private Member member;

        [Parameter]
        public string MemberId { get; set; }

        [Parameter]
        public string ProviderId { get; set; }

        [Parameter]
        public string BillingProviderId { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Two-way bound with AuthorizationChanged; SaveAuthorization also assigns it directly so
        /// the component re-renders with the new value before the parent re-renders.
        /// </summary>
        [Parameter]
        public AuthorizationInfo Authorization { get; set;}

        [Parameter]
        public EventCallback<AuthorizationInfo> AuthorizationChanged { get; set; }

        /// <summary>
        /// Raised without an argument after AuthorizationChanged, for parents that only need to
        /// know a change happened.
        /// </summary>
        [Parameter]
        public EventCallback AuthorizationChangedCallback { get; set; }

        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        /// <summary>
        /// The render tree is built by hand, so each sequence number must stay a fixed literal
        /// unique to its position, because Blazor's diffing matches output by these numbers.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Three display states: an authorization shown as text (read-only) or as a link that
            // opens the window; no authorization but editable, shown as a "Select" link; no
            // authorization and read-only, which shows nothing here.
            if (Authorization != null)
            {
                if (ReadOnly)
                {
                    builder.AddContent(0, Authorization.AuthorizationNumber);
                }
                else
                {
                    builder.OpenElement(1, "span");
                    builder.AddAttribute(2, "class", "fake-link");
                    builder.AddAttribute(3, "style", "padding-right:6px;");
                    builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenWindow));
                    builder.AddContent(5, Authorization.AuthorizationNumber);
                    builder.CloseElement();
                }

                // This button is rendered in read-only mode too, so viewing the authorization
                // stays possible when changing it is not.
                builder.OpenComponent<TelerikButton>(6);
                builder.AddComponentParameter(7, "Icon", SvgIcon.WindowRestore);
                builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NavigateToAuthorization));
                builder.AddComponentParameter(9, "Class", "borderless-icon-button");
                builder.CloseComponent();

                builder.OpenElement(11, "div");
                // An authorization without a benefit plan yields an empty div rather than an
                // exception.
                builder.AddContent(12, Authorization.BenefitPlan?.Name);
                builder.CloseElement();
            }
            else if (!ReadOnly)
            {
                builder.OpenElement(13, "span");
                builder.AddAttribute(14, "class", "fake-link");
                builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenWindow));
                builder.AddContent(16, "Select");
                builder.CloseElement();
            }

            // The window is always in the tree; opening and closing only flip windowVisible, and
            // the re-render that follows each EventCallback shows the change.
            builder.OpenComponent<TelerikWindow>(17);
            builder.AddComponentParameter(18, "Width", "550px");
            builder.AddComponentParameter(19, "Height", "160px");
            builder.AddComponentParameter(20, "Centered", true);
            builder.AddComponentParameter(21, "Modal", true);
            builder.AddComponentParameter(22, "Visible", windowVisible);
            // Without this write-back, windowVisible would stay true after the user closes the
            // window, and the next render would reopen it.
            builder.AddComponentParameter(23, "VisibleChanged", EventCallback.Factory.Create<bool>(this, value => { windowVisible = value; }));
            builder.AddComponentParameter(24, "WindowTitle", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(25, "Select Authorization");
            }));
            builder.AddComponentParameter(26, "WindowActions", (RenderFragment)(actionsBuilder =>
            {
                actionsBuilder.OpenComponent<WindowAction>(27);
                actionsBuilder.AddComponentParameter(28, "Icon", SvgIcon.Save);
                // Save is the only action that commits the dropdown choice.
                actionsBuilder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAuthorization));
                actionsBuilder.CloseComponent();

                actionsBuilder.OpenComponent<WindowAction>(31);
                actionsBuilder.AddComponentParameter(32, "Name", "Close");
                actionsBuilder.CloseComponent();
            }));
            builder.AddComponentParameter(33, "WindowContent", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenElement(34, "div");
                contentBuilder.AddAttribute(35, "class", "card-body");

                contentBuilder.OpenComponent<TelerikDropDownList<AuthorizationSelectionModel, string>>(36);
                contentBuilder.AddComponentParameter(37, "Class", "garmelin-dropdownlist");
                contentBuilder.AddComponentParameter(38, "Data", authorizationSelections);
                // If no item is chosen, the value is null, and SaveAuthorization then clears the
                // authorization.
                contentBuilder.AddComponentParameter(39, "DefaultText", "No Auth");
                // Items are matched to selectedAuthorizationId through their Id property.
                contentBuilder.AddComponentParameter(40, "ValueField", "Id");
                contentBuilder.AddComponentParameter(41, "Width", "500px");
                contentBuilder.AddComponentParameter(42, "Value", selectedAuthorizationId);
                contentBuilder.AddComponentParameter(43, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { selectedAuthorizationId = value; }));
                // Supplied alongside Value and ValueChanged because the binding is set up manually
                // rather than with @bind-Value.
                contentBuilder.AddComponentParameter(44, "ValueExpression", (Expression<Func<string>>)(() => selectedAuthorizationId));
                // The closed dropdown shows "[number] services" on one line; the item template
                // below adds the provider and the start–stop date range on a second line.
                contentBuilder.AddComponentParameter(45, "ValueTemplate", (RenderFragment<AuthorizationSelectionModel>)(a => templateBuilder =>
                {
                    templateBuilder.OpenElement(46, "span");
                    templateBuilder.OpenElement(47, "strong");
                    templateBuilder.AddContent(48, "[");
                    templateBuilder.AddContent(49, a.AuthorizationNumber);
                    templateBuilder.AddContent(50, "]");
                    templateBuilder.CloseElement();
                    templateBuilder.AddContent(51, " ");
                    templateBuilder.AddContent(52, a.AuthorizedServices);
                    templateBuilder.CloseElement();
                }));
                contentBuilder.AddComponentParameter(53, "ItemTemplate", (RenderFragment<AuthorizationSelectionModel>)(a => templateBuilder =>
                {
                    templateBuilder.OpenElement(54, "span");
                    templateBuilder.OpenElement(55, "strong");
                    templateBuilder.AddContent(56, "[");
                    templateBuilder.AddContent(57, a.AuthorizationNumber);
                    templateBuilder.AddContent(58, "] ");
                    templateBuilder.AddContent(59, a.AuthorizedServices);
                    templateBuilder.CloseElement();
                    templateBuilder.AddMarkupContent(60, "<br>");
                    templateBuilder.AddContent(61, a.ProviderName);
                    templateBuilder.AddContent(62, " (");
                    templateBuilder.AddContent(63, DateTimeExtensions.ToShortDateString(a.StartDate));
                    templateBuilder.AddContent(64, " - ");
                    templateBuilder.AddContent(65, DateTimeExtensions.ToShortDateString(a.StopDate));
                    templateBuilder.AddContent(66, ")");
                    templateBuilder.CloseElement();
                }));
                contentBuilder.CloseComponent();

                contentBuilder.CloseElement();
            }));
            builder.CloseComponent();

            // The dialog is mounted only while an authorization is loaded, and it is wrapped in a
            // CascadingValue so it receives the member.
            if (selectedAuthorization != null)
            {
                builder.OpenComponent<CascadingValue<Member>>(67);
                builder.AddComponentParameter(68, "Value", member);
                builder.AddComponentParameter(69, "ChildContent", (RenderFragment)(dialogBuilder =>
                {
                    dialogBuilder.OpenComponent<AuthorizationDialog>(70);
                    dialogBuilder.AddComponentParameter(71, "Authorization", selectedAuthorization);
                    dialogBuilder.AddComponentParameter(72, "DialogClosed", EventCallback.Factory.Create(this, AuthDialogClosed));
                    dialogBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Commits the dropdown choice. A null id clears the authorization. Otherwise the number
        /// and benefit plan come from the matching list item, or from the previous Authorization
        /// when no item matches. For example, re-saving the same id after the list changed keeps
        /// the old number and plan. The bound callback runs before the plain callback, so the
        /// parent's value is already updated when the latter fires.
        /// </summary>
        private async Task SaveAuthorization()
        {
            if (selectedAuthorizationId == null) 
            { 
                Authorization = null; 
            } 
            else
            {
                var selectedItem = authorizationSelections.FirstOrDefault(m => m.Id == selectedAuthorizationId);

                Authorization = new AuthorizationInfo
                {
                    Id = selectedAuthorizationId,
                    IdShort = selectedAuthorizationId.ToShortId(),
                    BenefitPlan = selectedItem?.BenefitPlan ?? Authorization?.BenefitPlan,
                    AuthorizationNumber = selectedItem?.AuthorizationNumber ?? Authorization?.AuthorizationNumber
                };
            }

            await AuthorizationChanged.InvokeAsync(Authorization);
            await AuthorizationChangedCallback.InvokeAsync();
            windowVisible = false;
        }

        /// <summary>
        /// Reseeds the selection from the current authorization on every opening, so edits left
        /// unsaved last time are gone. The two searches run one after the other, and the merged
        /// list puts authorizations before service authorizations.
        /// </summary>
        private async Task OpenWindow()
        {
            selectedAuthorizationId = Authorization?.Id;

            var authorizations = await GetAuthorizations();
            var serviceAuthorizations = await GetServiceAuthorizations();

            authorizationSelections = 
                authorizations.Select(a => new AuthorizationSelectionModel(a));

            authorizationSelections =
                authorizationSelections.Concat(serviceAuthorizations.Select(a => new AuthorizationSelectionModel(a)));
     
            // The current authorization may be missing from both searches, for example because it
            // is no longer pending or is older than the result limits. It is then fetched by id,
            // and its id prefix, compared case-insensitively, decides which type to request.
            if (selectedAuthorizationId != null && 
                !authorizationSelections.Any(a => a.Id == selectedAuthorizationId))
            {
                AuthorizationSelectionModel selection;

                if (selectedAuthorizationId.ToLower().StartsWith("authorization-"))
                {
                    var authorization = await ApiService.GetAsync<Authorization>(selectedAuthorizationId);

                    // Not found???
                    if (authorization == null)
                    {
                        // If the fetch finds nothing, the window still opens, but without the
                        // current item in the list.
                        windowVisible = true;
                        return;
                    }

                    selection = new AuthorizationSelectionModel(authorization);
                }
                else if (selectedAuthorizationId.ToLower().StartsWith("serviceauthorization-"))
                {
                    var authorization = await ApiService.GetAsync<ServiceAuthorization>(selectedAuthorizationId);

                    // Not found???
                    if (authorization == null)
                    {
                        windowVisible = true;
                        return;
                    }

                    selection = new AuthorizationSelectionModel(authorization);
                }
                else
                {
                    // An id with neither prefix throws before windowVisible is set, so the window
                    // does not open.
                    throw new Exception($"Unknown authorization type for id '{selectedAuthorizationId}'.");
                }
                
                // Add selected authorization (may be expired, but still need to select it if it's selected)
                authorizationSelections = authorizationSelections.Prepend(selection);
            }

            windowVisible = true;
        }

        /// <summary>
        /// Returns at most 50 pending authorizations for the member and billing provider, most
        /// recently updated first; ProviderId is not used in this search.
        /// </summary>
        private async Task<IEnumerable<AuthorizationSearchModel>> GetAuthorizations()
        {
            var searchParameters = new AuthorizationSearchParameters
            {
                MemberId = MemberId,
                BillingProviderId = BillingProviderId,
                AuthorizationStatus = AuthorizationStatus.Pending,
                Take = 50,
                OrderBy = "UpdatedDate,desc"
            };

            var results = await ApiService.SearchPagedAsync<Authorization, AuthorizationSearchModel>(searchParameters);

            return results.Data;
        }

        /// <summary>
        /// Returns at most 25 service authorizations for the member, provider and billing provider,
        /// including stopped ones, latest start date first.
        /// </summary>
        private async Task<IEnumerable<ServiceAuthorizationSearchModel>> GetServiceAuthorizations()
        {
            var searchParameters = new ServiceAuthorizationSearchParameters
            {
                MemberId = MemberId,
                ProviderId = ProviderId,
                BillingProviderId = BillingProviderId,
                IncludeStopped = true,
                Take = 25,
                OrderBy = "StartDate,desc"
            };

            var results = await ApiService.SearchPagedAsync<ServiceAuthorization, ServiceAuthorizationSearchModel>(searchParameters);

            return results.Data;
        }

        /// <summary>
        /// Reached only from the button rendered when Authorization is non-null. Group
        /// authorizations are loaded in full, together with the member, to feed the dialog; every
        /// other type is handed to JavaScript as a relative detail path.
        /// </summary>
        private async Task NavigateToAuthorization()
        {
            if (Authorization.Type == AuthorizationType.Group)
            {
                selectedAuthorization = await ApiService.GetAsync<Authorization>(Authorization.Id);
                member = MemberId == null ? null : await ApiService.GetAsync<Member>(MemberId);
            }
            else
            {
                await JsRuntime.InvokeVoidAsync("blazorOpen", $"serviceAuthorizationdetail/{Authorization.Id}");
            }
        }

        /// <summary>
        /// Clearing the field removes the dialog from the render tree on the next render.
        /// </summary>
        private void AuthDialogClosed()
        {
            selectedAuthorization = null;
        }
    }
}
