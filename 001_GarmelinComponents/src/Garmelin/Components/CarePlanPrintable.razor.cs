/*
 * Loads a care plan and the data needed to print it, then opens the browser print dialog once.
 * OnInitializedAsync fetches in sequence: the care plan first, then its member, then that member's
 * initial assessments and service authorizations, setting loaded at the end. OnAfterRenderAsync
 * prompts printing at most once, after both the care plan and member are present.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Garmelin.Components
{
    public partial class CarePlanPrintable
    {
        [Inject] private IJSRuntime JsRuntime { get; set; }
        [Inject] private IApiService ApiService { get; set; }

        [Parameter] public bool ShowSignaturePage { get; set; } = true;

        [Parameter] public bool ShowHeader { get; set; } = true;

        [Parameter] public bool ShowPrintDialog { get; set; } = true;

        [Parameter] public string CarePlanId { get; set; }

        [Parameter] public string MemberId { get; set; }

        private IEnumerable<AssignedUser> AssignedUsers
        {
            // Flattens care teams from active enrollments, skipping enrollments without one;
            // yields null while the member is not yet loaded.
            get => this.member?.Enrollments?.Active()?.Where(e => e.CurrentCareTeam != null)?.SelectMany(e => e.CurrentCareTeam);
        }

        private CarePlan carePlan;
        private Member member;
        private Dictionary<string, string> authorizationFrequencies;
        private bool loaded = false;
        private bool printPrompted = false;
        private DateTime? initialAssesssmentDate;

        protected async override Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Without a CarePlanId the plan is looked up by MemberId instead.
            carePlan = CarePlanId == null ? await ApiService.GetAsync<CarePlan>(new Dictionary<string, string> { { "memberId", MemberId } }) : await ApiService.GetAsync<CarePlan>(CarePlanId);

            this.member = await ApiService.GetAsync<Member>(carePlan.Member.Id);

            // May be null, so the assessment query falls back to today's date.
            var enrollment = this.member.Enrollments.Where(e => e.BenefitPlan.Name.Contains("MI Choice")).Active().FirstOrDefault();

            var assessments = await ApiService.GetListAsync<Assessment>(new Dictionary<string, object> { { "memberId", member.Id }, { "enrollmentActiveDate", enrollment?.ActiveDate.ToShortDateString() ?? DateTime.Today.ToShortDateString() }, { "benefitPlanName", enrollment?.BenefitPlan.Name } }, "initial");
            var result = await ApiService.GetListAsync<ServiceAuthorization, ServiceAuthorizationSearchModel>(new Dictionary<string, object> { { "memberId", member.Id } }, "getByMember");

            // One entry per provider display; the value is the frequency of the approved
            // authorization with the latest start date, or null if none in that group is approved.
            this.authorizationFrequencies = result.GroupBy(a => a.CodeRangeProviderDisplay).ToDictionary(g => g.Key, g => g.Where(s => s.Status == "Approved").OrderByDescending(s => s.StartDate).Select(s => s.FrequencyDisplay).FirstOrDefault());

            initialAssesssmentDate = assessments?.FirstOrDefault(a => a.Form.Name.Contains("(RN)"))?.Date;

            loaded = true;
        }

        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Checked on every render, not only the first, because the data arrives after the
            // initial render; printPrompted is set before awaiting so later renders do not prompt
            // again.
            if (ShowPrintDialog && !printPrompted && carePlan != null && member != null)
            {
                printPrompted = true;
                await JsRuntime.InvokeVoidAsync("invokePrint", true);
            }
            await base.OnAfterRenderAsync(firstRender);
        }
    }
}
