/*
 * Print page at /print, shown in the bare BlankLayout, that picks a printable component from the
 * Type query value and passes it Id plus whatever that type needs. The current user is read from
 * the state service on initialization and again on Refresh, and is cascaded to the printable,
 * while time zones are passed explicitly to the authorization and review printables.
 */
using Garmelin.Components;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.SvgIcons;

namespace Garmelin.ProviderClientV2.Pages
{
    [Authorize(Policy = "ProviderPortalUser")]
    [Layout(typeof(Garmelin.ProviderClientV2.Layout.BlankLayout))]
    [Route("/print")]
    public class Print : ProviderBaseComponent
    {
        /// <summary>
        /// Query-string values; for example /print?Type=assessment&amp;Id=42 renders
        /// AssessmentPrintable with AssessmentId "42".
        /// </summary>
        [SupplyParameterFromQuery, Parameter]
        public string Type { get; set; }
        [SupplyParameterFromQuery, Parameter]
        public string Id { get; set; }
        /// <summary>
        /// Only the care plan printable reads this flag.
        /// </summary>
        [SupplyParameterFromQuery, Parameter]
        public bool ShowSignaturePageOnPrint { get; set; }
        /// <summary>
        /// Read only by the care plan review printable as its ReviewDate.
        /// </summary>
        [SupplyParameterFromQuery, Parameter]
        public DateTime Date { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        [Inject]
        private IStateService StateService { get; set; }
        private Models.ViewModels.AuthenticatedProviderUser currentUser;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment childContent = content =>
            {
                content.OpenElement(3, "div");
                // Until both a type and a user exist the page renders just an empty div.
                if (Type != null && currentUser != null)
                {
                    // Type matching is exact and case-sensitive, so "CarePlan" falls to the
                    // default branch.
                    switch (Type)
                    {
                        case "careplan":
                            content.OpenComponent<CarePlanPrintable>(4);
                            content.AddAttribute(5, "CarePlanId", Id);
                            content.AddAttribute(6, "ShowSignaturePage", ShowSignaturePageOnPrint);
                            content.CloseComponent();
                            break;
                        case "assessment":
                            content.OpenComponent<AssessmentPrintable>(7);
                            content.AddAttribute(8, "AssessmentId", Id);
                            content.CloseComponent();
                            break;
                        case "serviceauthorization":
                            content.OpenComponent<ServiceAuthorizationPrintable>(9);
                            content.AddAttribute(10, "ServiceAuthorizationId", Id);
                            content.AddAttribute(11, "CurrentUserTimeZone", currentUser.GetTimeZoneInfo());
                            content.CloseComponent();
                            break;
                        case "categoryauthorization":
                            content.OpenComponent<CategoryAuthorizationPrintable>(12);
                            content.AddAttribute(13, "AuthorizationId", Id);
                            content.AddAttribute(14, "CurrentUserTimeZone", currentUser.GetTimeZoneInfo());
                            content.CloseComponent();
                            break;
                        case "careplanreview":
                            content.OpenComponent<CarePlanReviewPrintable>(17);
                            content.AddAttribute(18, "CarePlanId", Id);
                            content.AddAttribute(19, "ReviewDate", Date);
                            content.AddAttribute(20, "CurrentUserTimeZone", currentUser.GetTimeZoneInfo());
                            content.CloseComponent();
                            break;
                        // Unknown types print a short message naming the requested type, e.g. "
                        // Cannot print invoice" for Type=invoice.
                        default:
                            content.AddContent(15, " Cannot print ");
                            content.AddContent(16, Type);
                            break;
                    }
                }
                content.CloseElement();
            };

            // Cascading the user lets descendants that ask for it receive it without explicit
            // parameters; the value is null until initialization has read it.
            builder.OpenComponent<CascadingValue<AuthenticatedProviderUser>>(0);
            builder.AddAttribute(1, "Value", currentUser);
            builder.AddAttribute(2, "ChildContent", childContent);
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            currentUser = StateService.CurrentUser;
            // Users whose security is loaded but who have no primary billing provider are sent to
            // the root; if security isn't loaded yet, the page stays.
            if (StateService.SecurityIsLoaded() && StateService.CurrentUser?.PrimaryBillingProvider == null)
            {
                // forceLoad and replace are both false, so this is an in-app navigation that adds
                // a history entry.
                Navigation.NavigateTo("/", false, false);

            }

        }

        public override async Task Refresh()
        {
            currentUser = StateService.CurrentUser;
        }
    }
}
