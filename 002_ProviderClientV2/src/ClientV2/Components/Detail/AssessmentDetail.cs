/*
 * Shows one assessment, fetched through the API service by the id in the route, as a read-only
 * card page. While the fetch runs, a loader overlay covers the card. Once loaded is set, the
 * header shows a back link chosen by the origin query value. The body then shows the form type,
 * member, date and a disabled layout of the assessment's form. Initialization subscribes
 * LoadAssessment to the shared state service's change event and records the billing provider
 * selected at that moment. Later state changes then reload the data, or send the user to the start
 * page if the provider changed, until Dispose removes the subscription.
 */
using System;
using System.Threading.Tasks;
using Garmelin.Components;
using Garmelin.Models;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.ProviderClientV2.Pages
{
    /// <summary>
    /// Only users who satisfy the "ProviderPortalUser" authorization policy can open this page; the
    /// assessmentId route segment binds to AssessmentId.
    /// </summary>
    [Authorize("ProviderPortalUser")]
    [Route("/assessmentDetail/{assessmentId}")]
    public class AssessmentDetail : ValidatedPage<Assessment>, IDisposable
    {
        /// <summary>
        /// Each sequence number is a fixed constant so Blazor can diff successive renders, and
        /// numbers are never shared between branches, which is why every switch case below has its
        /// own range.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddAttribute(2, "style", "position: relative;");

            builder.OpenComponent<TelerikLoaderContainer>(3);
            // The loader stays visible until LoadAssessment sets loaded, then hides on the next
            // render.
            builder.AddComponentParameter(4, "Visible", !loaded);
            builder.AddComponentParameter(5, "Size", "lg");
            builder.CloseComponent();

            builder.AddMarkupContent(6, @"<style>
        .myLoaderContainer {
            align-items: flex-start;
        }

            .myLoaderContainer .k-loader-container-inner {
                margin-top: 30px;
            }
    </style>");

            // Everything below reads assessment and its Form and Member, so it is built only after
            // loading has finished.
            if (loaded)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card-header");
                // Origin comes from the query string, e.g. /assessmentDetail/42?origin=member
                // renders the member link; any other value, or none, leaves the header empty.
                switch (Origin)
                {
                    case "search":
                        builder.OpenComponent<TelerikSvgIcon>(9);
                        builder.AddComponentParameter(10, "Icon", SvgIcon.CaretAltLeft);
                        builder.CloseComponent();
                        builder.AddMarkupContent(11, " ");
                        builder.OpenElement(12, "span");
                        builder.AddAttribute(13, "class", "link");
                        // GoBack calls a JavaScript function named goBack that has to exist on the
                        // host page; the "home" case uses the same callback and differs only in
                        // its label.
                        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await GoBack()));
                        builder.AddMarkupContent(15, " Search ");
                        builder.CloseElement();
                        break;
                    case "home":
                        builder.OpenComponent<TelerikSvgIcon>(16);
                        builder.AddComponentParameter(17, "Icon", SvgIcon.CaretAltLeft);
                        builder.CloseComponent();
                        builder.AddMarkupContent(18, " ");
                        builder.OpenElement(19, "span");
                        builder.AddAttribute(20, "class", "link");
                        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await GoBack()));
                        builder.AddMarkupContent(22, " Home ");
                        builder.CloseElement();
                        break;
                    case "member":
                        builder.OpenComponent<TelerikSvgIcon>(23);
                        builder.AddComponentParameter(24, "Icon", SvgIcon.CaretAltLeft);
                        builder.CloseComponent();
                        builder.AddMarkupContent(25, " ");
                        builder.OpenElement(26, "a");
                        builder.AddAttribute(27, "class", "link");
                        // Unlike the other cases this is a plain link built from Member.Id, e.g.
                        // Id 17 gives the relative URL memberDetail/17, shown with the member's
                        // name and external id.
                        builder.AddAttribute(28, "href", "memberDetail/" + assessment.Member.Id);
                        builder.AddContent(29, assessment.Member.FullName);
                        builder.AddContent(30, " (");
                        builder.AddContent(31, assessment.Member.ExternalMemberId);
                        builder.AddContent(32, ")");
                        builder.CloseElement();
                        break;
                }
                builder.CloseElement();

                builder.AddMarkupContent(33, " ");
                builder.OpenComponent<EditForm>(34);
                builder.AddComponentParameter(35, "Model", assessment);
                // EditForm hands its EditContext to ChildContent; this fragment does not use it
                // and writes into its own builder, with sequence numbers continuing from the outer
                // tree.
                builder.AddComponentParameter(36, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
                {
                    formBuilder.OpenElement(37, "div");
                    formBuilder.AddAttribute(38, "class", "card-body");

                    formBuilder.OpenElement(39, "div");
                    formBuilder.AddAttribute(40, "class", "container");
                    formBuilder.OpenElement(41, "div");
                    formBuilder.AddAttribute(42, "class", "row");

                    formBuilder.OpenElement(43, "div");
                    formBuilder.AddAttribute(44, "class", "col");
                    formBuilder.OpenComponent<StackedField>(45);
                    formBuilder.AddComponentParameter(46, "Label", "Type");
                    formBuilder.AddComponentParameter(47, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        fieldBuilder.AddContent(48, assessment.Form.Name);
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.AddMarkupContent(49, " ");
                    formBuilder.OpenComponent<StackedField>(50);
                    formBuilder.AddComponentParameter(51, "Label", "Member");
                    formBuilder.AddComponentParameter(52, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        fieldBuilder.OpenElement(53, "a");
                        fieldBuilder.AddAttribute(54, "href", "memberDetail/" + assessment.Member.Id);
                        fieldBuilder.AddContent(55, assessment.Member.FullName);
                        fieldBuilder.AddContent(56, " ");
                        // The icon button gets no click handler here; it sits inside the member
                        // anchor.
                        fieldBuilder.OpenComponent<TelerikButton>(57);
                        fieldBuilder.AddComponentParameter(58, "Icon", SvgIcon.HyperlinkOpenSm);
                        fieldBuilder.AddComponentParameter(59, "Class", "borderless-icon-button");
                        fieldBuilder.CloseComponent();
                        fieldBuilder.CloseElement();
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.AddMarkupContent(60, " ");
                    formBuilder.OpenElement(61, "div");
                    formBuilder.AddAttribute(62, "class", "col");
                    formBuilder.OpenComponent<StackedEditField>(63);
                    formBuilder.AddComponentParameter(64, "Label", "Date");
                    formBuilder.AddComponentParameter(65, "ChildContent", (RenderFragment)(fieldBuilder =>
                    {
                        // "M/d/yyyy" drops leading zeros from month and day, and the "/" is
                        // replaced by the current culture's date separator.
                        fieldBuilder.AddContent(66, assessment.Date.ToString("M/d/yyyy"));
                    }));
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.CloseElement();
                    formBuilder.CloseElement();

                    formBuilder.AddMarkupContent(67, " <br> ");
                    formBuilder.OpenElement(68, "div");
                    formBuilder.AddAttribute(69, "class", "card");
                    formBuilder.AddMarkupContent(70, "<div class=\"card-header\"></div> ");
                    formBuilder.OpenComponent<Garmelin.Components.Form.FormLayout>(71);
                    formBuilder.AddComponentParameter(72, "Form", assessment.Form);
                    // With Enabled false the assessment's form layout is shown for viewing only.
                    formBuilder.AddComponentParameter(73, "Enabled", false);
                    formBuilder.CloseComponent();
                    formBuilder.CloseElement();

                    formBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.CloseElement();
        }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private NavigationManager NavigationManager { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }

        [Inject]
        private IApiService ApiService { get; set; }

        [Parameter]
        public string AssessmentId { get; set; }

        /// <summary>
        /// Null until the first LoadAssessment completes; rendering checks loaded rather than this
        /// field.
        /// </summary>
        private Assessment assessment;
        private bool loaded = false;
        /// <summary>
        /// Billing provider id captured at initialization; LoadAssessment compares the current
        /// selection against it.
        /// </summary>
        private string initialBillingProviderId;

        /// <summary>
        /// Bound from the query string key "origin", matched without regard to case, and selects
        /// the back link in the header.
        /// </summary>
        [SupplyParameterFromQuery]
        [Parameter]
        public string Origin { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // StateService comes from the base page, so the base initialization runs before it is
            // used below.
            await base.OnInitializedAsync();

            // Subscribing here means every later state change reruns LoadAssessment; Dispose has
            // to remove this same handler.
            StateService.OnChangeAsync += LoadAssessment;
            // Requires SelectedBillingProvider to be set; its Id becomes the reference for later
            // change checks.
            initialBillingProviderId = base.StateService.SelectedBillingProvider.Id;

            //if there is no primary billing provider, go to the start page
            if (StateService.CurrentUser?.PrimaryBillingProvider == null)
            {
                Navigation.NavigateTo("/", false);
            }

            // The first fetch runs after both the subscription and the recorded provider id are in
            // place.
            await LoadAssessment();
        }

        public void Dispose()
        {
            // Removing the handler keeps the state service from calling into this component after
            // teardown; the base page is disposed afterwards.
            base.StateService.OnChangeAsync -= LoadAssessment;
            base.Dispose();
        }

        /// <summary>
        /// Runs once at initialization and again on each OnChangeAsync event.
        /// </summary>
        private async Task LoadAssessment()
        {
            // go to the start page if the billing provider changed.
            if (this.initialBillingProviderId != base.StateService.SelectedBillingProvider.Id)
            {
                // forceLoad and replace are both false, so this is client-side navigation that
                // adds a history entry.
                NavigationManager.NavigateTo("/", false, false);
            }
            // Fetches by the raw route string; each reload replaces the previous assessment
            // object.
            assessment = await ApiService.GetAsync<Assessment>(AssessmentId);
            // Set only after the fetch returns; if GetAsync throws, loaded keeps its previous
            // value.
            loaded = true;
        }

        private async Task GoBack()
        {
            await JsRuntime.InvokeVoidAsync("goBack");
        }
    }
}
