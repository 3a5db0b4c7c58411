/*
 * Loads a service authorization, its member and the member's current care team through the API
 * service, then renders them as a printable card of labeled fields and asks the browser to print
 * it once. OnInitializedAsync fetches the data in order: the authorization by id, then the member
 * by the authorization's member id, then the care-team users. It sets loaded when it finishes, and
 * until then BuildRenderTree outputs nothing. Each field goes through RenderField, which wraps a
 * small render method in a StackedField. OnAfterRenderAsync calls the JavaScript print function
 * once, and only when the authorization, the member and the care team are all non-null.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Garmelin.Models.Interfaces;
using Garmelin.Common.Extensions;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.SvgIcons;

namespace Garmelin.Components
{
    public class ServiceAuthorizationPrintable : MComponent
    {
        private ServiceAuthorization? serviceAuthorization = null;
        private Member? member = null;
        private List<AppUser>? currentCareTeam = null;
        /// <summary>
        /// Set only after every fetch in OnInitializedAsync completes; if no authorization is found
        /// it stays false and the card never renders.
        /// </summary>
        private bool loaded = false;
        /// <summary>
        /// Guards the print call so that later re-renders do not open the print dialog again.
        /// </summary>
        private bool printPrompted = false;

        [Parameter] public string? ServiceAuthorizationId { get; set; }
        [Parameter] public string? MemberId { get; set; }
        [Parameter] public TimeZoneInfo? CurrentUserTimeZone { get; set; }
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IApiService ApiService { get; set; }

        /// <summary>
        /// The card has a wide col-8 column for authorization details and a col-4 column for member
        /// details. Sequence numbers are fixed literals so that Blazor's diff can match frames
        /// between renders, and each field takes its own number.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (!loaded)
                return;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card");
            builder.AddMarkupContent(2, "<div class=\"card-header\"><span>Service Authorization</span></div>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "col-8");
            RenderField(builder, 7, "Agency", RenderAgency);
            RenderField(builder, 8, "Auth #", b => b.AddContent(0, serviceAuthorization.AuthorizationNumber));
            RenderField(builder, 9, "Service", b => b.AddContent(0, serviceAuthorization.CodeRange?.Display));
            RenderField(builder, 10, "Service Code (Procedure Code)", b => b.AddContent(0, serviceAuthorization.CodeRange?.ProcedureCodeStart));
            RenderField(builder, 11, "Modifier", b => b.AddContent(0, serviceAuthorization.CodeRange?.Modifier));
            RenderField(builder, 12, "Standard Remark", b => b.AddContent(0, serviceAuthorization.LatestFrequency?.StandardizedRemark.Code));
            RenderField(builder, 13, "Provider", b => b.AddContent(0, serviceAuthorization.Provider?.Name));
            RenderField(builder, 14, "Frequency", RenderFrequency);
            RenderField(builder, 15, "Start Date", b => b.AddContent(0, serviceAuthorization.StartDate.ToShortDateString()));
            // Status and Notes read LatestFrequency without a null check, unlike the Standard
            // Remark field above.
            RenderField(builder, 16, "Status", b => b.AddContent(0, serviceAuthorization.LatestFrequency.ProviderStatus));
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-4");
            RenderField(builder, 19, "Member", RenderMember);
            RenderField(builder, 20, "Member ID", b => b.AddContent(0, serviceAuthorization.Member.ExternalMemberId));
            RenderField(builder, 21, "Member Home Address", RenderHomeAddress);
            RenderField(builder, 22, "Care Team", RenderCareTeam);
            RenderField(builder, 23, "DOB / Service Level", RenderBirthDateAndServiceLevel);
            RenderField(builder, 24, "Plan Enrollment", RenderPlanEnrollment);
            RenderField(builder, 25, "Notes", b => b.AddContent(0, serviceAuthorization.LatestFrequency.Notes));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// OpenRegion gives each field its own sequence-number scope. Because of that, render
        /// methods can start their own numbering at 0 without clashing with the outer numbers or
        /// with each other. The label and content become the StackedField's Label and ChildContent
        /// parameters.
        /// </summary>
        private static void RenderField(RenderTreeBuilder builder, int sequence, string label, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<StackedField>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        private void RenderAgency(RenderTreeBuilder builder)
        {
            // string.Concat treats null as empty, so a missing name or phone still yields the
            // separating space and whatever part is present.
            var configuration = StateService?.Settings?.Configuration;
            builder.AddContent(0, string.Concat(configuration?.PayerName, " ", configuration?.PayerPhone?.FormatAsPhone()));
        }

        private void RenderFrequency(RenderTreeBuilder builder)
        {
            // With more than one frequency entry, all entries are shown in a grid that is
            // initially sorted newest EffectiveDate first. Otherwise a single line is built from
            // LatestFrequency, such as "<frequency> @ $12.50 per <unit> Unit" for a cost of 12.5
            // under an en-US culture, since "C" uses the current culture's currency format.
            if (serviceAuthorization.Frequency.Count > 1)
            {
                builder.OpenComponent<TelerikGrid<AuthorizationFrequency>>(0);
                builder.AddAttribute(1, "Data", serviceAuthorization.Frequency);
                builder.AddAttribute(2, "Size", ThemeConstants.Grid.Size.Small);
                builder.AddAttribute(3, "EnableLoaderContainer", false);
                builder.AddAttribute(4, "Class", "no-scroll");
                builder.AddAttribute(5, "OnStateInit", EventCallback.Factory.Create<GridStateEventArgs<AuthorizationFrequency>>(this,
                    args => TelerikHelpers.SetInitialGridSort(args, new SortDescriptor("EffectiveDate", ListSortDirection.Descending))));
                builder.AddAttribute(6, "GridColumns", (RenderFragment)RenderFrequencyColumns);
                builder.CloseComponent();
                // Returning here keeps the single-line summary from also being written under the
                // grid.
                return;
            }

            // Numbers 7 to 12 continue past the grid branch's 0 to 6, so the two branches never
            // share sequence numbers.
            builder.AddContent(7, serviceAuthorization.LatestFrequency.GetFrequencyDisplay());
            builder.AddMarkupContent(8, "&nbsp; @ ");
            builder.AddContent(9, serviceAuthorization.LatestFrequency.CostPerUnit.ToString("C"));
            builder.AddContent(10, " per ");
            builder.AddContent(11, serviceAuthorization.CodeRange.UnitDefinition.GetDisplayName(false));
            builder.AddContent(12, " Unit");
        }

        /// <summary>
        /// Defines four columns. The templates receive each row as object and cast it back to
        /// AuthorizationFrequency with as.
        /// </summary>
        private void RenderFrequencyColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(0);
            builder.AddAttribute(1, "Field", "EffectiveDate");
            builder.AddAttribute(2, "Title", "Effective");
            builder.AddAttribute(3, "Width", "85px");
            builder.AddAttribute(4, "DisplayFormat", "{0:MM/dd/yyyy}");
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(5);
            builder.AddAttribute(6, "Field", "Change");
            builder.AddAttribute(7, "Title", "Change");
            builder.AddAttribute(8, "Width", "85px");
            // Shows the enum's display name instead of its raw value.
            builder.AddAttribute(9, "Template", (RenderFragment<object>)(context => itemBuilder =>
                itemBuilder.AddContent(0, (context as AuthorizationFrequency).Change.GetDisplayName(false))));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(10);
            builder.AddAttribute(11, "Field", "InputUnitCount");
            builder.AddAttribute(12, "Title", "Frequency");
            builder.AddAttribute(13, "Template", (RenderFragment<object>)(context => itemBuilder =>
            {
                var frequency = context as AuthorizationFrequency;
                itemBuilder.AddContent(0, frequency.GetFrequencyDisplay());
                itemBuilder.AddMarkupContent(1, "<text>&nbsp; @ </text> ");
                itemBuilder.AddContent(2, frequency.CostPerUnit.ToString("C"));
                itemBuilder.AddContent(3, " ");
                itemBuilder.OpenElement(4, "text");
                itemBuilder.AddContent(5, " per ");
                itemBuilder.AddContent(6, serviceAuthorization.CodeRange.UnitDefinition.GetDisplayName(false));
                itemBuilder.AddContent(7, " Unit");
                itemBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(14);
            builder.AddAttribute(15, "Field", "InputUnitCount");
            builder.AddAttribute(16, "Title", "Provider Status");
            // The cell text comes entirely from this template: the status display name and, for
            // decided statuses, who decided it and when.
            builder.AddAttribute(17, "Template", (RenderFragment<object>)(context => itemBuilder =>
            {
                var frequency = context as AuthorizationFrequency;
                itemBuilder.AddContent(0, frequency.ProviderStatus.GetDisplayName(false));
                // Only Accepted and Declined add " by <user> on <time>". The stored approval time
                // is treated as UTC and converted to CurrentUserTimeZone, or to the server's local
                // zone when that parameter is unset. A missing approval date becomes
                // default(DateTime) before the conversion.
                if (frequency.ProviderStatus == ProviderAuthStatus.Accepted || frequency.ProviderStatus == ProviderAuthStatus.Declined)
                {
                    itemBuilder.OpenElement(1, "span");
                    itemBuilder.AddContent(2, " by ");
                    itemBuilder.AddContent(3, frequency.ProviderStatusApprovedUser);
                    itemBuilder.AddContent(4, " on ");
                    itemBuilder.AddContent(5, TimeZoneInfo.ConvertTimeFromUtc(frequency.ProviderStatusApprovedDate.GetValueOrDefault(), CurrentUserTimeZone ?? TimeZoneInfo.Local));
                    itemBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
        }

        private void RenderMember(RenderTreeBuilder builder)
        {
            builder.AddContent(0, serviceAuthorization.Member.FormatFullName());
            // The link icon to the memberDetail page for this member id appears only when the
            // latest frequency has been Accepted.
            if (serviceAuthorization.LatestFrequency.ProviderStatus == ProviderAuthStatus.Accepted)
            {
                builder.OpenElement(1, "a");
                builder.AddAttribute(2, "href", "memberDetail/" + serviceAuthorization.Member.Id);
                builder.OpenComponent<TelerikButton>(3);
                builder.AddAttribute(4, "Icon", (object)SvgIcon.HyperlinkOpenSm);
                builder.AddAttribute(5, "Class", "borderless-icon-button");
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        private void RenderHomeAddress(RenderTreeBuilder builder)
        {
            // Takes the first current Home address of the separately fetched member. The result is
            // null when there is no member, no address list or no home address, and in that case
            // both summary lines render empty.
            var address = member?.Addresses?
                .Current(a => a.Type == Address.AddressType.Home)
                .FirstOrDefault(a => a.Type == Address.AddressType.Home);

            builder.OpenElement(0, "div");
            builder.AddContent(1, address != null ? address.SummaryLineOne() : null);
            builder.CloseElement();
            builder.AddContent(2, address != null ? address.SummaryLineTwo() : null);
            // Each of the three phone slots is written in its own div and formatted with its
            // matching phone type.
            builder.OpenElement(3, "div");
            builder.AddContent(4, member.Phone1.FormatAsPhone(member.Phone1Type));
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddContent(6, member.Phone2.FormatAsPhone(member.Phone2Type));
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddContent(8, member.Phone3.FormatAsPhone(member.Phone3Type));
            builder.CloseElement();
        }

        private void RenderCareTeam(RenderTreeBuilder builder)
        {
            // Stays null when no active enrollment matches the authorization's plan or when that
            // enrollment has no care team; the field is then left empty.
            if (currentCareTeam == null)
                return;

            // Reusing the same sequence numbers on every iteration is how Blazor expects loops to
            // be written. Each user gets one div containing their name and specialty, a line
            // break, and then their phone.
            foreach (var user in currentCareTeam)
            {
                builder.OpenElement(0, "div");
                builder.AddContent(1, user.NameAndSpecialty());
                builder.AddMarkupContent(2, "<br>");
                builder.AddContent(3, user.Phone.FormatAsPhone());
                builder.CloseElement();
            }
        }

        private void RenderBirthDateAndServiceLevel(RenderTreeBuilder builder)
        {
            // With no member, both sides are null and only " / " is shown.
            builder.AddContent(0, member?.BirthDate.ToShortDateString());
            builder.AddContent(1, " / ");
            builder.AddContent(2, member?.ServiceLevel);
        }

        private void RenderPlanEnrollment(RenderTreeBuilder builder)
        {
            // Joins the plan names of active enrollments, so two active plans A and B give "A, B".
            // With no member or no enrollments the result is an empty string.
            builder.AddContent(0, string.Join(", ", member?.Enrollments?.Active().Select(p => p.BenefitPlan.Name) ?? Enumerable.Empty<string>()));
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();

            if (ServiceAuthorizationId != null)
                serviceAuthorization = await ApiService.GetAsync<ServiceAuthorization>(ServiceAuthorizationId);

            if (serviceAuthorization == null)
                return;

            // Fetches the full member record. The address, phones, birth date, service level and
            // enrollments all come from this record, while the name and external id are read from
            // the authorization's own Member.
            member = await ApiService.GetAsync<Member>(serviceAuthorization!.Member.Id);

            // Takes the care-team user ids from the first active enrollment whose benefit plan
            // matches the authorization's plan. Any missing link in this chain yields null, and
            // then no users are requested.
            var appUserIds = member?.Enrollments?
                .Active()?
                .FirstOrDefault(e => e.BenefitPlan.Id == serviceAuthorization.BenefitPlan.Id)?.CurrentCareTeam?
                .Select(c => c.User.Id);

            if (appUserIds != null)
                currentCareTeam = await ApiService.GetListAsync<AppUser>(new Dictionary<string, object>() { { "appUserIds", appUserIds } }, "byIds");

            // Set last, so the first visible render already has every value the field renderers
            // read.
            loaded = true;
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // printPrompted is set before awaiting the JavaScript call, so a render that finishes
            // during the call cannot trigger the print a second time. If no care team was loaded,
            // the print call is never made.
            if (!printPrompted && serviceAuthorization != null && member != null && currentCareTeam != null)
            {
                printPrompted = true;
                await JsRuntime.InvokeVoidAsync("invokePrint", true);
            }

            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
