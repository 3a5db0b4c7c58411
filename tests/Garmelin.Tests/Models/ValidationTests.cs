/*
 * Checks the data-annotation rules on edit-form models through the standard Validator. Errors runs
 * every validation attribute and reduces the results to a sorted list of member names. Each test
 * can then compare the exact set of fields reported as failing.
 */
using System.ComponentModel.DataAnnotations;
using Garmelin.Models;
using Xunit;

namespace Garmelin.Tests.Models;

// The annotations edit forms validate with: conditional, non-default, non-empty and nested requirements.
public class ValidationTests
{
    private static string[] Errors(object model)
    {
        var results = new List<ValidationResult>();
        // Passing true checks every validation attribute; with false, only Required would be
        // evaluated and the conditional rules would go untested.
        Validator.TryValidateObject(model, new ValidationContext(model), results, true);
        // Sorting removes any dependence on validator order, so arrays can be compared directly.
        return results.SelectMany(r => r.MemberNames).Order().ToArray();
    }

    /// <summary>
    /// Each row gives the type, close status, reason and the one member expected to fail, or null
    /// for none. Open needs OpenStatus and Close needs CloseStatus. Closed also needs CloseReason,
    /// while Transferred does not.
    /// </summary>
    [Theory]
    [InlineData(CareStatusType.Open, null, null, "OpenStatus")]
    [InlineData(CareStatusType.Close, null, null, "CloseStatus")]
    [InlineData(CareStatusType.Close, CloseStatus.Closed, null, "CloseReason")]
    [InlineData(CareStatusType.Close, CloseStatus.Transferred, null, null)]
    [InlineData(CareStatusType.Close, CloseStatus.Closed, CloseReason.Other, null)]
    public void Care_status_fields_are_required_by_the_status_type(CareStatusType type, CloseStatus? close, CloseReason? reason, string missing)
    {
        var status = new CareStatus { Type = type, CloseStatus = close, CloseReason = reason };

        Assert.Equal(missing == null ? Array.Empty<string>() : new[] { missing }, Errors(status));
    }

    [Fact]
    public void Prn_medication_needs_its_last_dose_date()
    {
        // Every other field is filled in, so while Prn is true LastPrnDoseDate is the only
        // reported error.
        var medication = new Medication { Name = "A", Dose = 1, DoseUnit = DoseUnit.Mg, Route = MedicationRoute.Oral, Frequency = MedicationFrequency.AsNeeded, Purpose = "p", Prescriber = "d", Pharmacy = "ph", Prn = true };
        Assert.Equal(new[] { "LastPrnDoseDate" }, Errors(medication));

        medication.LastPrnDoseDate = DateTime.Today;
        Assert.Empty(Errors(medication));
    }

    [Fact]
    public void Claim_lines_need_a_procedure_or_a_revenue_code()
    {
        // With neither code set, both members are reported, and setting RevenueCode alone clears
        // both.
        Assert.Equal(new[] { "Code", "RevenueCode" }, Errors(new Claim.ClaimService()));
        Assert.Empty(Errors(new Claim.ClaimService { RevenueCode = "0120" }));
    }

    [Fact]
    public void Authorizations_need_categories_and_contracts_need_a_chosen_contract()
    {
        var authorization = new Authorization { Member = new MemberInfo(), BillingProvider = new BillingProviderInfo(), BenefitPlan = new BenefitPlanInfo() };
        Assert.Equal(new[] { "BenefitCategoryNames" }, Errors(authorization));

        // Contains is used because an empty AssignedPaymentContract can also fail on other fields.
        Assert.Contains("PaymentContractGuid", Errors(new AssignedPaymentContract()));
        Assert.DoesNotContain("PaymentContractGuid", Errors(new AssignedPaymentContract { PaymentContractGuid = Guid.NewGuid() }));
    }

    [Fact]
    public void A_care_plan_goal_is_invalid_while_one_of_its_interventions_is()
    {
        var goal = new CarePlanGoal { Description = "Walk daily", Priority = CarePlanGoalPriority.High };
        // The goal's own fields are valid, so the empty intervention's failure shows up under the
        // goal's Interventions member.
        goal.Interventions.Add(new CarePlanIntervention());

        Assert.Equal(new[] { "Interventions" }, Errors(goal));
    }
}
