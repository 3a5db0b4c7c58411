/*
 * Backs a dialog for the cascaded member. On initialization it finds the member's most recent
 * payment group among today's active enrollments and looks up that group's current capitated rate
 * in the benefit plan settings. Opening fetches eligibility records by the member's Medicaid ID
 * before showing the dialog. Closing or saving clears messages, hides the dialog and raises the
 * cancel or confirm callback.
 */
using Microsoft.AspNetCore.Components;
using Garmelin.Services;
using Garmelin.Models;
using Garmelin.Common.Extensions;

namespace Garmelin.Components;

public partial class MedicaidDialog : ComponentBase
{
    [Inject]
    private IApiService ApiService { get; set; } = default!;

    [Inject]
    private IStateService StateService { get; set; } = default!;
   
    [CascadingParameter]
    public Member? Member { get; set; }

    [Parameter]
    public EventCallback<Member> MemberChanged { get; set; }
    [Parameter]
    public EventCallback OnMemberSavedCallback { get; set; }

    [Parameter]
    public EventCallback ChangeCanceled { get; set; }

    [Parameter]
    public EventCallback ChangeConfirmed { get; set; }
    
   private bool Visible;
   private List<string> validationMessages = new List<string>();
   private List<ChampsEligibility> eligibilityRecords = new List<ChampsEligibility>();
   private AssignedPaymentGroup? currentPaymentGroup;
   private decimal? currentRate;

   protected override async Task OnInitializedAsync()
   {
      await base.OnInitializedAsync();
      DateTime today = DateTime.Today;
      // Each payment group is paired with its enrollment so the benefit plan can be found later.
      // The pick is the latest group effective on or before today: groups effective last month and
      // next month yield last month's.
      var enrollmentPaymentGroup = Member.Enrollments.Active(DateTime.Today).SelectMany( e => e.AssignedPaymentGroups, (e,p) => new { Enrollment = e, AssignedPaymentGroup = p}).Where(e => e.AssignedPaymentGroup.EffectiveDate <= today).OrderByDescending(e => e.AssignedPaymentGroup.EffectiveDate).FirstOrDefault();
      if (enrollmentPaymentGroup != null )
      {
         currentPaymentGroup = enrollmentPaymentGroup.AssignedPaymentGroup;
         var benefitPlan = StateService.Settings.BenefitPlanList.Find(b => b.Id == enrollmentPaymentGroup.Enrollment.BenefitPlan.Id);
         // The rate is chosen the same way, latest effective on or before today; if none matches,
         // currentRate stays null.
         CapitatedPaymentRate rate =  benefitPlan.PaymentGroups.Where(p => p.Name == enrollmentPaymentGroup.AssignedPaymentGroup.PaymentGroupName).SelectMany(p => p.CapitatedPaymentRates).Where(r => r.EffectiveDate <= today).OrderByDescending(r => r.EffectiveDate).FirstOrDefault();
         currentRate = rate?.Amount;
      }
   }
    
    private async Task OpenDialog()
    {
        // Without a member nothing is fetched and the dialog stays hidden.
        if (Member != null)
        {
            List<ChampsEligibility> records =  await ApiService.GetListAsync<Member,ChampsEligibility>(new Dictionary<string,object?>() { { "medicaidId", Member.MedicaidId} },"ChampsEligibility",null,"Could not retrieve CHAMPS records.");
            eligibilityRecords = records;
            // Set only after the records arrive, so the dialog opens with them loaded.
            Visible = true;
        }
    }

    private async Task CloseDialog()
    {
        // Cleared so the next opening shows no stale messages.
        validationMessages.Clear();
        Visible = false;
        await ChangeCanceled.InvokeAsync();
    }

    private async Task Save()
    {
        validationMessages.Clear();
        Visible = false;
        await ChangeConfirmed.InvokeAsync();
    }
}
