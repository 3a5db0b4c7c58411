/*
 * Defines a benefit plan with its categories of covered services, a short BenefitPlanInfo
 * reference to a plan, and the code ranges that decide which services fall into a category. A
 * revenue or procedure code is matched through BenefitCategory.ContainsCode, which tests the start
 * and end bounds of each CodeRange. CodeRange also checks modifiers and builds a display label
 * that shows a single code or a span, followed by any modifier.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Garmelin.Models
{
    public class BenefitPlan : BaseEntity, IHasStartEndDate
    {
        public string Name { get; set; }
        public string PlanCode { get; set; }
        public System.DateTime StartDate { get; set; }
        public System.DateTime? EndDate { get; set; }

        /// <summary>
        /// Range allows only 1 to 12; Range does not check a null value, so null passes.
        /// </summary>
        [Range(1, 12)]
        public int? FiscalYearStartMonth { get; set; }
        public int? SubmissionWindowMonths { get; set; }
        public int? SubmissionWindowDays { get; set; }
        public bool EnableCareStatus { get; set; }
        public bool EnablePrimaryDiagnosis { get; set; }
        public bool EnableMedicareIntegration { get; set; }
        public List<BenefitCategory> BenefitCategories { get; set; }
        public List<EnrollmentStatusChoice> EnrollmentStatusChoices { get; set; }
        public List<IntakeSource> IntakeSources { get; set; }
        public List<PaymentContract> PaymentContracts { get; set; }
        public List<ModifierGroup> ModifierGroups { get; set; }
        public List<string> PendedEopCodes { get; set; }
        public List<string> AssignedUserRoles { get; set; }
        public List<PaymentGroup> PaymentGroups { get; set; }
        public List<BillTypeGroup> BillTypeGroups { get; set; }
        public List<string> Reports { get; set; }
        public bool AuthorizationRequired { get; set; }

        /// <summary>
        /// Only these four lists are created here; the other list properties stay null until
        /// assigned.
        /// </summary>
        public BenefitPlan()
        {
            PaymentContracts = new List<PaymentContract>();
            ModifierGroups = new List<ModifierGroup>();
            Reports = new List<string>();
            BillTypeGroups = new List<BillTypeGroup>();
        }
    }

    public class BenefitPlanInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }

        public BenefitPlanInfo()
        {
        }

        /// <summary>
        /// plan must be non-null. Unlike the Address casts, the explicit cast below also throws on
        /// null instead of returning null.
        /// </summary>
        public BenefitPlanInfo(BenefitPlan plan)
        {
            this.Id = plan.Id;
            this.Name = plan.Name;
        }

        public static explicit operator BenefitPlanInfo(BenefitPlan plan)
        {
            return new BenefitPlanInfo(plan);
        }
    }

    public class BenefitCategory
    {
        public string Name { get; set; }
        public PaymentMethodType PaymentMethodType { get; set; }
        public Interval Interval { get; set; }
        public int? IntervalUnitMax { get; set; }
        public decimal? Reimbursement { get; set; }
        public decimal? Copay { get; set; }
        public decimal? EstimatedCostPerClaim { get; set; }
        public List<CodeRange> CodeRanges { get; set; }
        public string GlSubAccount { get; set; }
        public string ServiceType { get; set; }
        public ClaimType? ClaimType { get; set; }
        public string BillTypeGroup { get; set; }
        public string POS { get; set; }
        /// <summary>
        /// The result is the OR of the two checks, so a match on either code is enough, and it is
        /// false when both codes are null or empty. With ignoreIncludedCodeRanges set, only ranges
        /// whose IncludedWith is empty are searched. CodeRanges must be set. The empty-string
        /// guards keep null away from ContainsRevenueCode, which would throw on it.
        /// </summary>
        public bool ContainsCode(string revenueCode, string procedureCode, bool ignoreIncludedCodeRanges = false)
        {
            var result = false;

            if (!string.IsNullOrEmpty(revenueCode))
            {
                result = ignoreIncludedCodeRanges
                    ? CodeRanges.FindAll(r => r.IncludedWith.Count == 0).Exists(r => r.ContainsRevenueCode(revenueCode))
                    : CodeRanges.Exists(r => r.ContainsRevenueCode(revenueCode));
            }

            if (!string.IsNullOrEmpty(procedureCode))
            {
                result |= ignoreIncludedCodeRanges
                    ? CodeRanges.FindAll(r => r.IncludedWith.Count == 0).Exists(r => r.ContainsProcedureCode(procedureCode))
                    : CodeRanges.Exists(r => r.ContainsProcedureCode(procedureCode));
            }

            return result;
        }
    }

    public class CodeRange: ICodeRange
    {
        //String Properties
        [Required]
        public string Description { get; set; }
        public string FriendlyDescription { get; set; }
        public string ProcedureCodeStart { get; set; }
        public string ProcedureCodeEnd { get; set; }
        public string RevenueCodeStart { get; set; }
        public string RevenueCodeEnd { get; set; }

        public List<string> IncludedWith { get; set; }

        //Number Properties
        public decimal? Reimbursement { get; set; }
        public int? MaxAge { get; set; }

        //Boolean Properties
        public bool Coordinated { get; set; }
        public bool DoesNotRequireAuthorization { get; set; }
        public string Modifier { get; set; }
        public string ModifierGroupCode { get; set; }
        public bool AdjudicateAgainstDatesOnly { get; set; }
        public UnitDefinition UnitDefinition { get; set; }

        //Enum Properties
        public UnitDefinition InputUnitDefinitionDefault { get; set; }
        public FrequencyInterval DefaultFrequencyInterval { get; set; }
        public AuthLength? AuthLength { get; set; }

        public bool IsNumeric { get; set; }

        //Object Properties
        public System.Guid Guid { get; set; }

        //BEHAVIORS
        [JsonIgnore]
        public string Display =>
            Description +
            (ProcedureCodeStart == ProcedureCodeEnd
              ? $" ({ProcedureCodeStart})"
              : $" ({ProcedureCodeStart} - {ProcedureCodeEnd})") +
            (string.IsNullOrEmpty(Modifier) ? "" : " (" + Modifier + ")");

        /// <summary>
        /// Compares character by character using the current culture, not by numeric value: with
        /// bounds "10" and "20", both "15" and "1500" fall inside. A null code gives false, and a
        /// null end bound matches nothing, since any string compares greater than null.
        /// </summary>
        public bool ContainsProcedureCode(string code) =>
            code?.CompareTo(ProcedureCodeStart) >= 0 && code?.CompareTo(ProcedureCodeEnd) <= 0;

        public bool ContainsProcedureCode(string code, string modifier) => 
            ContainsProcedureCode(code) && ModifierMatches(modifier);

        /// <summary>
        /// Same bounds test as ContainsProcedureCode, but code must be non-null because CompareTo
        /// is called on it directly.
        /// </summary>
        public bool ContainsRevenueCode(string code) =>
            code.CompareTo(RevenueCodeStart) >= 0 && code.CompareTo(RevenueCodeEnd) <= 0;

        public bool ContainsRevenueCode(string code, string modifier) => 
            ContainsRevenueCode(code) && ModifierMatches(modifier);

        /// <summary>
        /// Ignores case and treats null as empty: "gt" matches "GT", and a range with no Modifier
        /// matches only a call that passes no modifier.
        /// </summary>
        public bool ModifierMatches(string modifier) =>
            (modifier ?? "").ToUpper() == (Modifier ?? "").ToUpper();

        /// <summary>
        /// IncludedWith starts empty, so the IncludedWith.Count filter in ContainsCode works on a
        /// new range.
        /// </summary>
        public CodeRange()
        {
            IncludedWith = new List<string>();
        }
    }
}
