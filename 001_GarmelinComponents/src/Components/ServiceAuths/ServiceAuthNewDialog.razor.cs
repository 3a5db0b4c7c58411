/*
 * Builds a new service authorization for the cascaded member in a dialog and saves it with one
 * initial frequency. OnParametersSet narrows the member's enrollments to non-closed benefit plans
 * and auto-selects the plan when exactly one remains. Picking a plan loads its code ranges from
 * settings. Picking a code derives a default cost per unit from the fee schedules of the plan's
 * default payment contract and fetches matching remarks. The auth and newFrequency fields are
 * shared state that these handlers fill in and SaveAuth consumes. SaveAuth checks that a code was
 * chosen, sends the authorization, notifies the parent and then resets that state.
 */
using Garmelin.Common.Extensions;
using Garmelin.Models;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;

namespace Garmelin.Components {
    public partial class ServiceAuthNewDialog : MComponent {
        [Inject]
        private Services.IApiService ApiService { get; set; }

        private bool DialogVisible;
        /// <summary>
        /// Validate swaps this class to add the invalid-state class when no code range has been
        /// chosen.
        /// </summary>
        private string serviceDropDownClass = "garmelin-combobox";

        private ServiceAuthorization auth = new ServiceAuthorization();
        /// <summary>
        /// The single frequency that SaveAuth appends to auth.Frequency.
        /// </summary>
        private AuthorizationFrequency newFrequency = new AuthorizationFrequency {
            Change = FrequencyChangeType.Change,
            EffectiveDate = DateTime.Today.Unspecified()
        };

        #region Authorization options

        private List<BenefitPlanInfo> benefitPlans = new List<BenefitPlanInfo>();
        private List<CodeRange> codes = new List<CodeRange>();
        private List<StandardizedRemark> standardizedRemarks = new List<StandardizedRemark>();

        [CascadingParameter]
        public Member Member { get; set; }

        [Parameter]
        public EventCallback NewAuthCreatedCallback { get; set; }

        protected override void OnParametersSet() {
            if (Member != null) {
                auth.Member = new MemberInfo(Member);
                // Zero enrollments clears the plans and stops here; a null Enrollments list fails
                // this check and falls through, leaving benefitPlans null.
                if (Member.Enrollments?.Count == 0) {
                    benefitPlans.Clear();
                    return;
                }

                // For example, enrollments with statuses Active and Closed leave one plan, which
                // is then selected automatically.
                benefitPlans = Member.Enrollments?.Where(e => e.CurrentStatus != "Closed")?.Select(e => e.BenefitPlan)?.ToList() ?? null;
                if (benefitPlans?.Count == 1) {
                    auth.BenefitPlan = benefitPlans[0];
                    AssignBenefitPlan(benefitPlans[0].Id);
                }
            }
        }

        /// <summary>
        /// A null id clears the plan, and LoadCodes then empties the code list.
        /// </summary>
        private void AssignBenefitPlan(object value) {
            var benefitPlanId = (string)value;

            auth.BenefitPlan = benefitPlanId != null ? benefitPlans.FirstOrDefault(p => p.Id == benefitPlanId) : null;
            LoadCodes();
        }

        private void LoadCodes() {
            if (auth.BenefitPlan == null) {
                codes.Clear();
                return;
            }

            // Codes come from the full plan in settings, matched by id; null categories or null
            // range lists yield an empty list rather than null.
            var benefitPlan = StateService.Settings.BenefitPlanList.FirstOrDefault(p => p.Id == auth.BenefitPlan.Id);
            codes = benefitPlan?.BenefitCategories?.SelectMany(bc => bc?.CodeRanges ?? new List<CodeRange>())?.ToList() ?? new List<CodeRange>();
        }

        private string previousSelectedCodeDisplay = null;
        private async Task SelectCode(object value) {
            string selectedCodeDisplay = (string)value;
            // Re-selecting the same display text is ignored, so the cost and remarks are not
            // recomputed; SaveAuth resets this marker.
            if (selectedCodeDisplay == previousSelectedCodeDisplay) return;
            previousSelectedCodeDisplay = selectedCodeDisplay;

            auth.CodeRange = codes.FirstOrDefault(p => p.Display == selectedCodeDisplay);
            if (auth.CodeRange != null) {
                BenefitPlan benefitPlan = StateService.Settings.BenefitPlanList.Find(p => p.Id == auth.BenefitPlan.Id);
                var defaultPaymentContract = benefitPlan.PaymentContracts.FirstOrDefault(pc => pc.Default);
                // Without a default payment contract the id list is empty and no fee schedule
                // search is made.
                List<string> feeScheduleIds = defaultPaymentContract?.AssignedFeeSchedules.Current().Select(afs => afs.FeeScheduleId).ToList() ?? new List<string>();

                IEnumerable<FeeSchedule> feeSchedules;
                if (feeScheduleIds.Count > 0) {
                    var feeScheduleSearchParams = new FeeScheduleSearchParameters {
                        Ids = String.Join(",", feeScheduleIds)
                    };
                    feeSchedules = (await ApiService.SearchPagedAsync<FeeSchedule>(feeScheduleSearchParams)).Data;
                } else {
                    feeSchedules = Enumerable.Empty<FeeSchedule>();
                }

                // Cost is only set when at least one fee schedule comes back; otherwise
                // CostPerUnit keeps whatever it held before.
                if (feeSchedules?.Any() ?? false) {
                    // Pairs each code payment with the priority of its assignment, dropping
                    // assignments whose schedule was not returned.
                    var codePayments = defaultPaymentContract.AssignedFeeSchedules.Current().Select(f => new { FeeSchedulePriority = f.Priority, FeeSchedule = feeSchedules.FirstOrDefault(fs => fs.Id == f.FeeScheduleId) }).Where(f => f.FeeSchedule != null).SelectMany(f => f.FeeSchedule.CodePayments, (f, c) => new { FeeSchedulePriority = f.FeeSchedulePriority, CodePayment = c }).ToList();
                    // With no modifier group code, the range's own Modifier is the only entry;
                    // with a group code whose group is not found, the list is empty.
                    var modifiers = !auth.CodeRange.ModifierGroupCode.IsNotNullOrEmpty() ? new List<string>() { auth.CodeRange.Modifier } : benefitPlan.ModifierGroups.Find(g => g.Code == auth.CodeRange.ModifierGroupCode)?.Modifiers ?? new List<string>();

                    // With modifiers, the highest matching amount wins, for example 40 and 55 give
                    // 55, and no match gives 0. With an empty list, the match with the smallest
                    // priority value wins.
                    newFrequency.CostPerUnit = (modifiers.Count() > 0)
                        ? codePayments.Where(p => modifiers.Any(m => p.CodePayment.Contains(auth.CodeRange.ProcedureCodeStart, m))).DefaultIfEmpty().Max(p => p?.CodePayment?.Amount ?? 0)
                        : codePayments.Where(p => p.CodePayment.Contains(auth.CodeRange.ProcedureCodeStart, auth.CodeRange.Modifier)).OrderBy(p => p.FeeSchedulePriority).Select(p => p.CodePayment).FirstOrDefault()?.Amount ?? 0M;
                }

                // Each new code resets the unit defaults, one unit and one visit per week.
                newFrequency.InputUnitDefinition = auth.CodeRange.InputUnitDefinitionDefault;
                newFrequency.InputInterval = auth.CodeRange.DefaultFrequencyInterval;
                newFrequency.InputUnitCount = 1M;
                newFrequency.VisitsPerWeek = 1;

                // A new code clears the provider, so one has to be picked again.
                auth.Provider = null;
                standardizedRemarks = await ApiService.GetListAsync<Models.ServiceAuthorization, StandardizedRemark>(new Dictionary<string, object> { { "procedureCode", auth.CodeRange.ProcedureCodeStart } }, "standardizedremarks");
            }
        }

        private void SelectRemarkCode(object value) {
            string selectedCode = (string)value;

            // An empty selection stores an empty remark object rather than null.
            if (selectedCode.IsNullOrEmpty()) {
                newFrequency.StandardizedRemark = new StandardizedRemarkInfo();
                return;
            }

            newFrequency.StandardizedRemark = new StandardizedRemarkInfo(standardizedRemarks.Find(p => p.Code == selectedCode));
        }

        #endregion

        #region Provider Select

        private decimal? providerCostPerUnit = null;
        /// <summary>
        /// Marks the provider as requested, and a provider-specific cost, when present, overrides
        /// the fee schedule cost.
        /// </summary>
        private void ProviderChanged() {
            newFrequency.ProviderStatus = ProviderAuthStatus.Requested;
            if (providerCostPerUnit.HasValue) {
                newFrequency.CostPerUnit = providerCostPerUnit.Value;
            }
        }

        #endregion

        private async Task SaveAuth() {
            if (Validate()) {
                // A null list of approval-requiring change types leaves the status unchanged.
                if (StateService.Settings.Configuration.ServiceAuthFrequencyChangeTypesThatRequireApproval?.Contains(newFrequency.Change) ?? false) {
                    // Change status to Pending if the newFrequency is a change type that requires approval
                    newFrequency.Status = FrequencyStatus.Pending;
                }

                // The parent callback runs only after PutAsync completes, and the dialog then
                // hides.
                auth.Frequency.Add(newFrequency);
                await ApiService.PutAsync(auth);
                await NewAuthCreatedCallback.InvokeAsync();
                DialogVisible = false;

                // Resets for the next entry, again auto-selecting the plan when exactly one
                // exists.
                auth = new ServiceAuthorization { Member = new MemberInfo(Member) };
                if (benefitPlans?.Count == 1) {
                    AssignBenefitPlan(benefitPlans[0].Id);
                }
                previousSelectedCodeDisplay = null;
                newFrequency = new AuthorizationFrequency {
                    Change = FrequencyChangeType.Change,
                    EffectiveDate = DateTime.Today,
                };
            }
        }

        /// <summary>
        /// Only the presence of a code range is checked.
        /// </summary>
        private bool Validate() {
            if (auth.CodeRange == null) {
                serviceDropDownClass = "k-state-invalid garmelin-combobox";
                return false;
            }

            serviceDropDownClass = "garmelin-combobox";
            return true;
        }
    }
}
