/*
 * Backs a Blazor grid for viewing, adding, editing, adjudicating and deleting the service lines of
 * a claim, and for approving or denying all of them at once. A row click or the new-line action
 * loads selectedService and opens the service dialog. The benefit plan picker resolves an
 * enrollment from a composite id, then loads the payment group and benefit category lists from
 * settings. The approve, pend and deny actions stamp audit fields, set the status through
 * ChangeClaimServiceStatus and then call SaveService, which validates, appends new lines, sets the
 * GL code and raises ChangeConfirmed. The single-line and approve-all dialogs share
 * paymentGroupNames, so each dialog resets it when it opens.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using static Garmelin.Models.Claim;
using static Garmelin.Models.Extensions;
using Garmelin.Models.Parameters;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.SvgIcons;

namespace Garmelin.Components;

public partial class ClaimServiceGrid : MComponent
{
    /// <summary>
    /// New lines are added to and deleted from this collection, while the line cap and the bulk
    /// approve and deny actions read Claim.Services.
    /// </summary>
    [Parameter] public ObservableCollection<ClaimService> ClaimServices { get; set; }
    [Parameter] public Claim Claim { get; set; }
    [Parameter] public EncounterSubmissionModel EncounterSubmission { get; set; }
    [Parameter] public Member Member { get; set; }
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public bool InWindow { get; set; }
    [Parameter] public string BillingProviderId { get; set; }
    [Parameter] public EventCallback ChangeConfirmed { get; set; }
    [Parameter] public EventCallback ChangeCanceled { get; set; }

    [Inject] private AuthenticationService AuthenticationService { get; set; }
    [Inject] private IApiService ApiService { get; set; }
    [Inject] private IStateService StateService { get; set; }

    [CascadingParameter] public DialogFactory Dialogs { get; set; }

    /// <summary>
    /// Line being edited in the dialog. Most handlers dereference it without a null check, so they
    /// assume the dialog is open; saving, deleting or canceling sets it back to null.
    /// </summary>
    private ClaimService selectedService;
    /// <summary>
    /// Snapshot taken on row click. SaveService compares it with the edited values to decide
    /// whether to record who changed the payment fields.
    /// </summary>
    private decimal? originalCopay;
    private decimal? originalPlanPaid;
    private float? originalApprovedUnits;

    /// <summary>
    /// Set by SaveService and ApproveService to flag missing required fields, and cleared whenever
    /// the dialog opens.
    /// </summary>
    private bool benefitPlanInvalid;
    private bool paymentGroupInvalid;
    private bool paidAmountInvalid;
    private bool benefitCategoryInvalid;

    private AppUser currentUser;

    private TelerikGrid<ClaimService> serviceGrid;
    private EditForm serviceEditForm;
    private bool serviceDialogVisible;
    private bool denyAllDialogVisible;
    private bool approveAllDialogVisible;
    private bool newService;

    /// <summary>
    /// Status the selected line had before the last ChangeClaimServiceStatus call.
    /// </summary>
    private ClaimServiceStatus? previousStatus;

    /// <summary>
    /// Stays at int.MaxValue, meaning no cap, unless the configuration supplies a limit.
    /// </summary>
    private int claimServiceLineMax = int.MaxValue;

    /// <summary>
    /// With a cap of 50 and 50 lines this is true. A null Claim makes the lifted comparison false.
    /// </summary>
    private bool ServiceCountMaxReached => Claim?.Services.Count >= claimServiceLineMax;

    /// <summary>
    /// Plans from enrollments that have an active date, oldest first, with repeats removed by
    /// BenefitPlanInfo's equality.
    /// </summary>
    private IEnumerable<BenefitPlanInfo> BenefitPlans => Member?.Enrollments?.Where(e => e.ActiveDate.HasValue).OrderBy(e => e.ActiveDate).Select(e => e.BenefitPlan).Distinct();

    /// <summary>
    /// Holds a SelectableEnrollment.Id, or null when no plan is chosen.
    /// </summary>
    private string selectedEnrollmentId;
    private string selectedApproveAllEnrollmentId;
    private BenefitPlanInfo selectedApproveAllBenefitPlan;
    private string selectedApproveAllPaymentGroup;

    /// <summary>
    /// EOP codes picked in the deny-all dialog and applied to every line by DenyAllServices.
    /// </summary>
    private List<string> selectedDenyAllEopCodes = new();

    /// <summary>
    /// Both the single-line dialog and the approve-all dialog fill these lists.
    /// </summary>
    private List<string> paymentGroupNames = [];
    private List<string> benefitCategoryNames = [];

    /// <summary>
    /// Newest enrollment first, so a lookup by plan name with FirstOrDefault finds the most recent
    /// enrollment for that plan.
    /// </summary>
    private IEnumerable<SelectableEnrollment> SelectableEnrollments => Member?.Enrollments?
        .Where(e => e.ActiveDate.HasValue)
        .OrderByDescending(e => e.ActiveDate)
        .Select(e => new SelectableEnrollment
        {
            BenefitPlanName = e.BenefitPlan.Name,
            ActiveDate = e.ActiveDate.Value
        });

    private class SelectableEnrollment
    {
        public string BenefitPlanName { get; set; }
        public DateTime ActiveDate { get; set; }
        public DateTime? ClosedDate { get; set; }
        /// <summary>
        /// Plan name, a pipe, then the active date as eight digits in year, month, day order. The
        /// select handlers split on the pipe and need exactly two tokens, so a plan name that
        /// contains a pipe matches no enrollment.
        /// </summary>
        public string Id => $"{BenefitPlanName}|{ActiveDate:yyyyMMdd}";
    }

    /// <summary>
    /// True once the encounter is submitted or rejected, or counts as accepted.
    /// </summary>
    private bool IsEncounterSubmitted => EncounterSubmission != null
                                         && (EncounterSubmission.Status == Edi837SubmissionStatus.Submitted
                                             || EncounterSubmission.Status == Edi837SubmissionStatus.Rejected
                                             || EncounterSubmission.IsAccepted);

    /// <summary>
    /// Needs both the Accepted status and the Void flag.
    /// </summary>
    private bool IsEncounterVoided => EncounterSubmission != null && EncounterSubmission.Status == Edi837SubmissionStatus.Accepted && EncounterSubmission.Void;

    private List<EnumModel<EncounterExclusionReason>> encounterExclusionReasons;

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // A null configured maximum keeps the line count uncapped.
        claimServiceLineMax = StateService.Settings.Configuration.ClaimServiceLineMax ?? int.MaxValue;
        currentUser = await AuthenticationService.GetCurrentUser();
        encounterExclusionReasons = Extensions.GetEnumModels<EncounterExclusionReason>(false);
    }

    /// <summary>
    /// Opens the dialog for an existing row, editing the grid item itself rather than a copy.
    /// </summary>
    private void SelectService(GridRowClickEventArgs args)
    {
        selectedService = (ClaimService)args.Item;
        // Matches on plan name only, so when a plan has several enrollments the newest one is
        // preselected.
        var enrollment = SelectableEnrollments?.FirstOrDefault(e => e.BenefitPlanName == selectedService.BenefitPlan?.Name);

        originalCopay = selectedService.Copay;
        originalApprovedUnits = selectedService.ApprovedUnits;
        originalPlanPaid = selectedService.PlanPaid;

        selectedEnrollmentId = enrollment?.Id;

        newService = false;

        serviceDialogVisible = true;

        benefitPlanInvalid = false;
        paymentGroupInvalid = false;
        paidAmountInvalid = false;
        benefitCategoryInvalid = false;

        // A line with no plan passes a null id, which finds no plan in settings and yields empty
        // lists.
        paymentGroupNames = GetPaymentGroupNames(selectedService.BenefitPlan?.Id);
        benefitCategoryNames = GetBenefitCategoryNames(selectedService.BenefitPlan?.Id);
    }

    /// <summary>
    /// Handles the single-line plan picker. Choosing nothing clears the plan and payment group from
    /// the line.
    /// </summary>
    private void SelectBenefitPlan(string value)
    {
        selectedEnrollmentId = value;

        switch (value)
        {
            case null:
                selectedService.BenefitPlan = null;
                selectedService.PaymentGroup = null;
                paymentGroupNames = new List<string>();
                return;

            default:
                {
                    // An id that does not split into exactly two tokens keeps the new selection id
                    // but leaves the line's plan unchanged.
                    var valueTokens = value.Split('|');

                    if (valueTokens.Length != 2)
                    {
                        break;
                    }

                    // Re-finds the enrollment by matching both the plan name and the formatted
                    // active date from the id.
                    var enrollment = Member.Enrollments
                        .Where(e => e.ActiveDate.HasValue)
                        .Where(e => e.BenefitPlan.Name == valueTokens[0])
                        .Where(e => e.ActiveDate.Value.ToString("yyyyMMdd") == valueTokens[1])
                        .FirstOrDefault();

                    if (enrollment != null)
                    {
                        paymentGroupNames = GetPaymentGroupNames(enrollment.BenefitPlan.Id);
                        benefitCategoryNames = GetBenefitCategoryNames(enrollment.BenefitPlan.Id);

                        selectedService.BenefitPlan = enrollment.BenefitPlan;
                        // The payment group comes from the enrollment as of the line's from date,
                        // not from the current date.
                        selectedService.PaymentGroup = enrollment.GetCurrentPaymentGroup(selectedService.FromDate);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Approve-all version of the picker. It only stores the choice, which ApproveAllServices later
    /// applies, and it takes the enrollment's current payment group instead of a date-specific one.
    /// </summary>
    private void SelectBenefitPlanForApproveAll(string value)
    {
        selectedApproveAllEnrollmentId = value;

        switch (value)
        {
            case null:
                paymentGroupNames = new List<string>();
                selectedApproveAllBenefitPlan = null;
                selectedApproveAllPaymentGroup = null;
                return;

            default:
                {
                    var valueTokens = value.Split('|');

                    if (valueTokens.Length != 2)
                    {
                        break;
                    }

                    var enrollment = Member.Enrollments
                        .Where(e => e.ActiveDate.HasValue)
                        .Where(e => e.BenefitPlan.Name == valueTokens[0])
                        .Where(e => e.ActiveDate.Value.ToString("yyyyMMdd") == valueTokens[1])
                        .FirstOrDefault();

                    if (enrollment != null)
                    {
                        paymentGroupNames = GetPaymentGroupNames(enrollment.BenefitPlan.Id);
                        benefitCategoryNames = GetBenefitCategoryNames(enrollment.BenefitPlan.Id);

                        selectedApproveAllBenefitPlan = enrollment.BenefitPlan;
                        selectedApproveAllPaymentGroup = enrollment.CurrentPaymentGroup;
                    }

                    break;
                }
        }
    }

    private List<string> GetPaymentGroupNames(string benefitPlanId)
    {
        // Returns an empty list when no plan matches the id or the plan has no payment groups.
        return StateService.Settings.BenefitPlanList.Find(b => b.Id == benefitPlanId)?.PaymentGroups?.Select(g => g.Name)?.ToList() ?? [];
    }

    private List<string> GetBenefitCategoryNames(string benefitPlanId)
    {
        // Same lookup as GetPaymentGroupNames, but reads categories and sorts the names
        // alphabetically.
        return StateService.Settings.BenefitPlanList.Find(b => b.Id == benefitPlanId)?.BenefitCategories?.Select(g => g.Name)?.OrderBy(n => n)?.ToList() ?? [];
    }

    private async Task SelectNewService()
    {
        // Points the first diagnosis pointer at the claim diagnosis with the lowest Sequence, but
        // only when both the member and the claim have diagnoses.
        var matchingDiagnosis = Member.Diagnosis.Any() && Claim.Diagnoses.Any() ? Claim.Diagnoses.OrderBy(d => d.Sequence).FirstOrDefault() : null;

        // The from and to dates default to the last day of the previous month, and the steps below
        // may replace them.
        selectedService = new ClaimService
        {
            Status = ClaimServiceStatus.Unprocessed,
            PlaceOfService = StateService?.Settings?.Configuration?.DefaultClaimPos,
            FromDate = DateTimeExtensions.LastDayOfMonth(DateTime.Today.AddMonths(-1)),
            ToDate = DateTimeExtensions.LastDayOfMonth(DateTime.Today.AddMonths(-1)),
            DiagnosisPointer1 = matchingDiagnosis?.Index,
            Units = 1
        };

        if (Claim.BillingProvider != null)
        {
            // Taking two rows is enough to tell a single provider from several. Only when exactly
            // one provider belongs to the billing provider is it prefilled as rendering provider.
            var providerSearchResult = await ApiService.SearchPagedAsync<Provider, ProviderSearchModel>(new ProviderParameters
            {
                BillingProviderId = Claim.BillingProvider.Id,
                OrderBy = "LastName,asc",
                Take = 2
            });

            if (providerSearchResult.Data?.Count() == 1)
            {
                var singleProvider = providerSearchResult.Data.FirstOrDefault();
                selectedService.RenderingProvider = new ProviderInfo
                {
                    Id = singleProvider.Id,
                    Name = singleProvider.Name,
                    State = singleProvider.State,
                    Npi = singleProvider.Npi,
                    MedicareLocality = singleProvider.MedicareLocality
                };
            }
        }

        // For the claim's first line under a Standard authorization, both dates take the
        // authorization's from date, unless that date is the default DateTime value.
        if (ClaimServices.Count() == 0)
        {
            if (Claim.Authorization?.Type == AuthorizationType.Standard)
            {
                var authorization = Claim.Authorization != null
                    ? await ApiService.GetAsync<Authorization>(Claim.Authorization.Id)
                    : null;

                if (authorization != null && authorization.FromDate != default(DateTime))
                {
                    selectedService.FromDate = authorization.FromDate;
                    selectedService.ToDate = authorization.FromDate;
                }
            }
        }

        else
        {
            // For later lines, the line with the highest Sequence supplies the rendering provider
            // and dates, replacing any provider found by the search above.
            var latestClaimService = ClaimServices?.OrderByDescending(s => s.Sequence).FirstOrDefault();
            selectedService.RenderingProvider = latestClaimService.RenderingProvider;
            selectedService.FromDate = latestClaimService.FromDate;
            selectedService.ToDate = latestClaimService.ToDate;
        }

        newService = true;
        benefitPlanInvalid = false;
        paymentGroupInvalid = false;
        benefitCategoryInvalid = false;
        serviceDialogVisible = true;
    }

    /// <summary>
    /// The parent is told about the cancel only when the grid is editable. The snapshot fields are
    /// not written back to the line here.
    /// </summary>
    private async Task CancelChange()
    {
        serviceDialogVisible = false;

        if (!ReadOnly)
        {
            await ChangeCanceled.InvokeAsync();
        }

        selectedService = null;
        newService = false;
    }

    /// <summary>
    /// Shared final step of every save action. An Approved line needs a plan, payment group and
    /// category, and a Denied line must pay nothing. Modifiers are upper-cased before form
    /// validation runs.
    /// </summary>
    private async Task SaveService()
    {
        if (selectedService.Status == ClaimServiceStatus.Approved)
        {
            benefitPlanInvalid = selectedService.BenefitPlan == null;
            paymentGroupInvalid = selectedService.PaymentGroup == null;
            benefitCategoryInvalid = selectedService.BenefitPlanCategoryName == null;

            if (benefitPlanInvalid || paymentGroupInvalid || benefitCategoryInvalid)
            {
                return;
            }
        }

        // A Denied line with PlanPaid 12.50 is rejected, while a null PlanPaid counts as 0 and
        // passes.
        if (selectedService.Status == ClaimServiceStatus.Denied && (selectedService.PlanPaid ?? 0) != 0)
        {
            paidAmountInvalid = true;
            return;
        }

        selectedService.Modifier1 = selectedService.Modifier1?.ToUpper();
        selectedService.Modifier2 = selectedService.Modifier2?.ToUpper();
        selectedService.Modifier3 = selectedService.Modifier3?.ToUpper();
        selectedService.Modifier4 = selectedService.Modifier4?.ToUpper();

        if (serviceEditForm.EditContext.Validate())
        {
            // New lines are appended here. An existing, already adjudicated line records the
            // current user when units, copay or paid amount differ from the snapshot.
            if (newService)
            {
                ClaimServices.Add(selectedService);
            }
            else if (selectedService.Status != ClaimServiceStatus.Unprocessed
                     && (originalApprovedUnits != selectedService.ApprovedUnits || originalCopay != selectedService.Copay || originalPlanPaid != selectedService.PlanPaid))
            {
                selectedService.PaymentInfoLastChangedByUsername = currentUser.Email;
            }

            // The GL code is recomputed on every successful save, because the plan or from date
            // may have changed.
            selectedService.GlCode = LookupGlCode(selectedService);
            serviceDialogVisible = false;
            selectedService = null;
            newService = false;

            await ChangeConfirmed.InvokeAsync();
        }
    }

    /// <summary>
    /// Finds the plan in settings by id and the payer location whose name equals the member's
    /// center on the line's from date. With no matching location, a null segment is passed on.
    /// </summary>
    private string LookupGlCode(ClaimService claimService)
    {
        var benefitPlan = SystemSettings.BenefitPlanList.Find(b => b.Id == claimService.BenefitPlan?.Id);

        var memberCenterName = Member.CurrentCenterName(claimService.FromDate, true);
        var payerLocation = SystemSettings.Configuration.Locations.FirstOrDefault(e => e.Name == memberCenterName);

        return claimService.LookupGlCode(benefitPlan, payerLocation?.GlCodeSegment, SystemSettings.Configuration.GlCodeTemplate);
    }

    /// <summary>
    /// Checks the required fields before touching the status. Approving a Denied line needs
    /// confirmation and pends the whole claim. If the user declines, nothing changes.
    /// </summary>
    private async Task ApproveService()
    {
        benefitPlanInvalid = selectedService.BenefitPlan == null;
        paymentGroupInvalid = selectedService.PaymentGroup == null;
        benefitCategoryInvalid = selectedService.BenefitPlanCategoryName == null;

        if (benefitPlanInvalid || paymentGroupInvalid || benefitCategoryInvalid)
        {
            return;
        }

        if (selectedService.Status == ClaimServiceStatus.Denied)
        {
            if (!await Dialogs.ConfirmAsync("You are manually approving this claim line, and the claim will auto-pend. Do you want to continue?", "Auto-pend"))
            {
                return;
            }

            Claim.Status = ClaimStatus.Pend;
        }

        selectedService.AdjudicationUpdatedByUsername = currentUser.Email;
        selectedService.AdjudicationUpdatedDate = DateTime.Today;

        ChangeClaimServiceStatus(ClaimServiceStatus.Approved);

        await SaveService();
    }

    /// <summary>
    /// Pends the whole claim as well as the line, before SaveService runs its checks.
    /// </summary>
    private async Task PendService()
    {
        selectedService.AdjudicationUpdatedByUsername = currentUser.Email;
        selectedService.AdjudicationUpdatedDate = DateTime.Today;

        Claim.Status = ClaimStatus.Pend;
        ChangeClaimServiceStatus(ClaimServiceStatus.Pended);

        await SaveService();
    }

    /// <summary>
    /// Zeroing PlanPaid first lets SaveService's rule that a Denied line pays nothing pass.
    /// </summary>
    private async Task DenyService()
    {
        selectedService.ApprovedUnits = 0;
        selectedService.PlanPaid = 0;

        selectedService.AdjudicationUpdatedByUsername = currentUser.Email;
        selectedService.AdjudicationUpdatedDate = DateTime.Today;

        ChangeClaimServiceStatus(ClaimServiceStatus.Denied);

        await SaveService();
    }

    /// <summary>
    /// Hides the dialog before asking. If the user declines, the dialog stays closed and
    /// selectedService keeps its value.
    /// </summary>
    private async Task DeleteService()
    {
        serviceDialogVisible = false;

        if (await Dialogs.ConfirmAsync("Are you sure you want to delete this service?", "Confirm Delete"))
        {
            ClaimServices.Remove(selectedService);
            serviceDialogVisible = false;
            selectedService = null;
            newService = false;

            await ChangeConfirmed.InvokeAsync();
        }
    }

    private void NormalizeToDate()
    {
        selectedService.ToDate = selectedService.FromDate;
    }

    /// <summary>
    /// Setting a line to Adjudicated also approves the claim, unless the claim is Closed.
    /// </summary>
    private void ChangeClaimServiceStatus(ClaimServiceStatus status)
    {
        previousStatus = selectedService.Status;

        selectedService.Status = status;
        if (selectedService.Status == ClaimServiceStatus.Adjudicated && Claim.Status != ClaimStatus.Closed)
        {
            Claim.Status = ClaimStatus.Approved;
        }
    }

    private void SetBackgroundStyle(GridCellRenderEventArgs args)
    {
        args.Class = "background-lightgray";
    }

    /// <summary>
    /// Casts the bound value to string, so a null value throws on ToUpper.
    /// </summary>
    private void NormalizeCodeCasing(object value)
    {
        selectedService.Code = ((string)value).ToUpper();
    }

    private void NormalizeStandardizedRemarkCodeCasing(object value)
    {
        selectedService.StandardizedRemarkCode = ((string)value).ToUpper();
    }

    /// <summary>
    /// Asks for confirmation first if any line is Denied. Declining closes the dialog with no lines
    /// changed, and accepting pends the claim.
    /// </summary>
    private async Task ApproveAllServices()
    {
        if (Claim.Services.Any(s => s.Status == ClaimServiceStatus.Denied))
        {
            if (!await Dialogs.ConfirmAsync("You are manually approving these claim lines, so this claim will auto-pend. Do you want to continue?", "Approve All Confirm"))
            {
                approveAllDialogVisible = false;
                return;
            }

            Claim.Status = ClaimStatus.Pend;
        }

        foreach (var service in Claim.Services)
        {
            // Skips lines without a procedure code, except Institutional lines, which are skipped
            // only when both codes are empty. An Institutional line with only a revenue code is
            // still approved.
            if (!((Claim.ClaimType == ClaimType.Professional && service.Code.IsNullOrEmpty())
                  || (Claim.ClaimType == ClaimType.Dental && service.Code.IsNullOrEmpty())
                  || (Claim.ClaimType == ClaimType.Institutional && service.RevenueCode.IsNullOrEmpty() && service.Code.IsNullOrEmpty())))
            {
                // Pays the full charges and approves every billed unit.
                service.PlanPaid = service.Charges;
                service.ApprovedUnits = service.Units;

                service.AdjudicationUpdatedByUsername = currentUser.Email;
                service.PaymentInfoLastChangedByUsername = currentUser.Email;
                service.AdjudicationUpdatedDate = DateTime.Today;
                service.Status = ClaimServiceStatus.Approved;

                // Only lines without a payment group take the plan and group chosen in the dialog,
                // which may be null if none was picked.
                if (service.PaymentGroup.IsNullOrEmpty())
                {
                    service.BenefitPlan = selectedApproveAllBenefitPlan;
                    service.PaymentGroup = selectedApproveAllPaymentGroup;
                }
            }
        }

        selectedApproveAllBenefitPlan = null;
        selectedApproveAllPaymentGroup = null;

        await ChangeConfirmed.InvokeAsync();
        approveAllDialogVisible = false;
    }

    private void ShowDenyAllWindow()
    {
        denyAllDialogVisible = true;
    }

    /// <summary>
    /// Clears the earlier picks and the shared payment group list, so choices from the single-line
    /// dialog do not carry over.
    /// </summary>
    private void ShowApproveAllWindow()
    {
        selectedApproveAllEnrollmentId = null;
        selectedApproveAllBenefitPlan = null;
        selectedApproveAllPaymentGroup = null;
        paymentGroupNames = new List<string>();

        approveAllDialogVisible = true;
    }

    /// <summary>
    /// Denies every line, whatever its codes. Every line is given the same list instance of EOP
    /// codes.
    /// </summary>
    private async Task DenyAllServices()
    {
        foreach (var service in Claim.Services)
        {
            service.ApprovedUnits = 0;
            service.PlanPaid = 0;

            service.AdjudicationUpdatedByUsername = currentUser.Email;
            service.PaymentInfoLastChangedByUsername = currentUser.Email;
            service.AdjudicationUpdatedDate = DateTime.Today;
            service.Status = ClaimServiceStatus.Denied;
            service.EopMessageCodes = selectedDenyAllEopCodes;
        }

        await ChangeConfirmed.InvokeAsync();

        // Replacing the list instead of clearing it leaves the instance the lines now hold
        // untouched.
        selectedDenyAllEopCodes = new List<string>();
        denyAllDialogVisible = false;
    }
}
