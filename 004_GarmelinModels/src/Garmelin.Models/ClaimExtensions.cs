/*
 * Extension methods on claims and their service lines that fill GL code templates, match codes and
 * modifiers, find overlapping approved lines, change status and adjudication fields, and build
 * totals, costs and display text. The matching helpers build on each other: Modifiers yields a
 * line's non-empty modifier slots, and ModifierMatches, HasModifier and Duplicates all read
 * through it. HasModifier and the two range tests feed CodeAndModifiersMatchProfessional and
 * CodeAndModifiersMatchInstitutional. Pend, ClearAdjudication, ClearExternalPricing and the
 * AddEopMessageCode overloads change the claim or line in place, and Pend adds its code through
 * AddEopMessageCode so codes are not repeated.
 */
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;

namespace Garmelin.Models
{
    public static class ClaimExtensions
    {
        /// <summary>
        /// Fills the template's {Center}, {PaymentGroup} and {BenefitCategory} placeholders. The
        /// center value comes from the argument, and the other two come from the plan's first
        /// category and first payment group whose names match this line. Returns null when the plan
        /// or template is null, or when the template uses a placeholder whose value is empty.
        /// Example: template "{Center}-{BenefitCategory}" with center "100" and a matching category
        /// sub-account "5200" gives "100-5200".
        /// </summary>
        public static string LookupGlCode(this Claim.ClaimService claimService, BenefitPlan benefitPlan, string glCodeCenterSegment,
            string glCodeTemplate)
        {
            if (benefitPlan == null)
                return null;

            if (glCodeTemplate == null)
                return null;

            // FirstOrDefault yields null when no name matches, and the placeholder checks below
            // turn that into a null result.
            var benefitCategory = benefitPlan.BenefitCategories
                .Where(e => e.Name == claimService.BenefitPlanCategoryName)
                .Select(e => e.GlSubAccount)
                .FirstOrDefault();

            var paymentGroup = benefitPlan.PaymentGroups
                .Where(e => e.Name == claimService.PaymentGroup)
                .Select(e => e.GlCode)
                .FirstOrDefault();

            // All three checks run before any Replace, so a partly filled code is never returned;
            // placeholders are matched case-sensitively.
            if (glCodeTemplate.Contains("{Center}") && glCodeCenterSegment.IsNullOrEmpty())
                return null;

            if (glCodeTemplate.Contains("{PaymentGroup}") && paymentGroup.IsNullOrEmpty())
                return null;

            if (glCodeTemplate.Contains("{BenefitCategory}") && benefitCategory.IsNullOrEmpty())
                return null;

            return glCodeTemplate
                .Replace("{Center}", glCodeCenterSegment)
                .Replace("{PaymentGroup}", paymentGroup)
                .Replace("{BenefitCategory}", benefitCategory);
        }

        /// <summary>
        /// With no modifier given, reports whether the line has no modifiers at all. Otherwise the
        /// result is true only when the line has at least one modifier and every present modifier
        /// equals the argument, ignoring case.
        /// </summary>
        public static bool ModifierMatches(this Claim.ClaimService claimService, string modifier)
        {
            modifier = modifier?.ToUpper();
            if (string.IsNullOrEmpty(modifier))
                return claimService.Modifier1.IsNullOrEmpty() && claimService.Modifier2.IsNullOrEmpty() &&
                       claimService.Modifier3.IsNullOrEmpty() && claimService.Modifier4.IsNullOrEmpty();
            // ret stays null until a modifier is seen. A match sets it to true only if it is still
            // null, and any mismatch pins it to false. Example: modifiers 25,25 against "25" give
            // true; 25,59 give false in either order; no modifiers give false.
            bool? ret = default;
            foreach (var currModifier in claimService.Modifiers())
            {
                if (modifier.Equals(currModifier, StringComparison.CurrentCultureIgnoreCase))
                    ret ??= true;
                else
                    ret = false;
            }

            return ret ?? false;
        }

        /// <summary>
        /// An empty Services list gives false.
        /// </summary>
        public static bool HasExternalPricingInfo(this Claim claim)
        {
            return claim.Services.Any(s => s.ExternalPricingInfo != null);
        }

        /// <summary>
        /// Only institutional claims whose bill type starts with '1' qualify, and a null bill type
        /// gives false. InstitutionalFields itself is read without a null check, so an
        /// institutional claim needs it set.
        /// </summary>
        public static bool ExternalPricing(this Claim claim)
        {
            return claim.ClaimType == ClaimType.Institutional && (claim.InstitutionalFields.BillTypeCode?.StartsWith('1') ?? false);
        }

        /// <summary>
        /// Resets the claim's DRG code and pricing info, and the pricing info, APC code and pricing
        /// of each line.
        /// </summary>
        public static void ClearExternalPricing(this Claim claim)
        {
            claim.ExternalPricingDrgCode = null;
            claim.ExternalPricingInfo = null;

            foreach (var claimService in claim.Services)
            {
                claimService.ExternalPricingInfo = null;
                claimService.ExternalPricingApcCode = null;
                claimService.ExternalPricing = null;
            }
        }

        /// <summary>
        /// An empty list accepts any line. Otherwise one of the line's modifiers, uppercased, must
        /// be in the list, so the list should hold uppercase values; a line with no modifiers fails
        /// a non-empty list.
        /// </summary>
        private static bool HasModifier(this Claim.ClaimService claimService, List<string> modifiers)
        {
            return modifiers.Count == 0 || claimService.Modifiers().Any((m) => modifiers.Contains(m.ToUpper()));
        }

        /// <summary>
        /// Inclusive string comparison, not numeric: "99213" falls within "99201" to "99215", but
        /// "100" sorts before "99". Bounds and codes therefore need the same length to order as
        /// numbers.
        /// </summary>
        private static bool CodeInRange(string code, string startCode, string endCode)
        {
            return code.CompareTo(startCode) >= 0 && code.CompareTo(endCode) <= 0;
        }

        /// <summary>
        /// A present code must fall in the range. A missing code passes only when the range has no
        /// start, so a range with a start requires a code.
        /// </summary>
        private static bool CodeInRangeOrEmpty(string code, string startCode, string endCode)
        {
            return (code.IsNotNullOrEmpty() && CodeInRange(code, startCode, endCode))
                || (code.IsNullOrEmpty() && startCode.IsNullOrEmpty());
        }

        /// <summary>
        /// Professional lines match on procedure code range plus modifiers. For a numeric range,
        /// any non-digit in the code rejects the line before the string comparison; Code must be
        /// non-null here.
        /// </summary>
        public static bool CodeAndModifiersMatchProfessional(this Claim.ClaimService claimService, ICodeRange codeRange,
            List<string> expandedModifiers)
        {
            if (codeRange.IsNumeric)
            {
                if (claimService.Code.Any((c) => !char.IsDigit(c)))
                    return false;
            }

            return CodeInRange(claimService.Code, codeRange.ProcedureCodeStart, codeRange.ProcedureCodeEnd) && HasModifier(claimService, expandedModifiers);
        }

        /// <summary>
        /// Institutional lines need the revenue code in range, the procedure code in range (or
        /// absent when the range has no start) and a matching modifier. Unlike the professional
        /// check, a null Code skips the digit test.
        /// </summary>
        public static bool CodeAndModifiersMatchInstitutional(this Claim.ClaimService claimService, ICodeRange codeRange,
            List<string> expandedModifiers)
        {
            if (codeRange.IsNumeric)
            {
                if (claimService.Code != null && claimService.Code.Any((c) => !char.IsDigit(c)))
                    return false;
            }

            return CodeInRange(claimService.RevenueCode, codeRange.RevenueCodeStart, codeRange.RevenueCodeEnd)
                   && CodeInRangeOrEmpty(claimService.Code, codeRange.ProcedureCodeStart, codeRange.ProcedureCodeEnd)
                   && HasModifier(claimService, expandedModifiers);
        }

        /// <summary>
        /// Yields Modifier1 through Modifier4 in slot order, skipping empty slots. It is evaluated
        /// lazily, so it reflects the line's values at enumeration time.
        /// </summary>
        public static IEnumerable<string> Modifiers(this Claim.ClaimService claimService)
        {
            if (claimService.Modifier1.IsNotNullOrEmpty())
                yield return claimService.Modifier1;

            if (claimService.Modifier2.IsNotNullOrEmpty())
                yield return claimService.Modifier2;

            if (claimService.Modifier3.IsNotNullOrEmpty())
                yield return claimService.Modifier3;

            if (claimService.Modifier4.IsNotNullOrEmpty())
                yield return claimService.Modifier4;
        }

        /// <summary>
        /// EopMessageCodes must be non-null. When eopMessageExclude is given, the list goes through
        /// RemoveAllExcept with it instead of being cleared.
        /// </summary>
        public static void ClearAdjudication(this Claim.ClaimService claimService, string[] eopMessageExclude = null)
        {
            claimService.Copay = null;
            claimService.PlanPaid = null;
            claimService.ApprovedUnits = null;
            claimService.AdjudicationInfo = new Claim.ClaimLineAdjudicationInfo();

            if (eopMessageExclude != null)
                claimService.EopMessageCodes.RemoveAllExcept(eopMessageExclude);
            else 
                claimService.EopMessageCodes.Clear();
        }

        /// <summary>
        /// Returns approved lines that share this line's rendering provider Id, revenue code,
        /// procedure code (compared through NullIfEmpty), overlapping dates and the same set of
        /// modifiers. claimService itself is not filtered out, so a list that contains it returns
        /// it when it is approved.
        /// </summary>
        public static IEnumerable<Claim.ClaimService> Duplicates(this Claim.ClaimService claimService,
            IEnumerable<Claim.ClaimService> otherClaimServices)
        {
            return otherClaimServices.Where(s => s.Status == ClaimServiceStatus.Approved).Where(s => s.RenderingProvider.Id == claimService.RenderingProvider.Id)
                .Where(s => s.RevenueCode == claimService.RevenueCode)
                .Where(s => s.Code.NullIfEmpty() == claimService.Code.NullIfEmpty())
                .Where(s => claimService.FromDate.Date.IsBetween(s.FromDate.Date, s.ToDate.Date, true) 
                            || claimService.ToDate.Date.IsBetween(s.FromDate.Date, s.ToDate.Date, true)
                            || s.FromDate.Date.IsBetween(claimService.FromDate.Date, claimService.ToDate.Date, true))
                .Where(s => string.Join(",", s.Modifiers().OrderBy(m => m)) == string.Join(",", claimService.Modifiers().OrderBy(m => m)));
        }

        /// <summary>
        /// Marks the claim and every line Pended and adds the code once. NeedsReview is only raised
        /// here, never cleared, so an earlier review flag survives.
        /// </summary>
        public static void Pend(this Claim claim, EopMessageCode eopMessageCode)
        {
            claim.Status = ClaimStatus.Pended;

            claim.AddEopMessageCode(eopMessageCode.Code);
            if (eopMessageCode.NeedsReview)
                claim.NeedsReview = true;

            foreach (var s in claim.Services)
                s.Status = ClaimServiceStatus.Pended;
        }

        /// <summary>
        /// Yields the set diagnoses in slot order, skipping null slots.
        /// </summary>
        public static IEnumerable<DiagnosisCodeDescription> Diagnoses(this I837ClaimLine claimLine)
        {
            if (claimLine.Diagnosis1 != null)
                yield return claimLine.Diagnosis1;
            if (claimLine.Diagnosis2 != null)
                yield return claimLine.Diagnosis2;
            if (claimLine.Diagnosis3 != null)
                yield return claimLine.Diagnosis3;
            if (claimLine.Diagnosis4 != null)
                yield return claimLine.Diagnosis4;
        }

        /// <summary>
        /// Sums PlanPaid over approved lines, counting null as zero, and negates the total for a
        /// voided claim. Approved lines paying 100 and 50 give 150, or -150 when voided.
        /// </summary>
        public static decimal CalculatePayment(this Claim claim)
        {
            var ret = claim.Services.Where(s => s.Status == ClaimServiceStatus.Approved).Sum(s => s.PlanPaid ?? 0);
            return claim.Status == ClaimStatus.Voided ? -ret : ret;
        }
        /// <summary>
        /// Gives zero when the service is null or when PlanPaid or ApprovedUnits is null or zero,
        /// which also avoids dividing by zero. Otherwise, 120 paid over 4 units gives 30.
        /// </summary>
        public static decimal CalculateApprovedCostPerUnit(this Claim.ClaimService service) => service?.PlanPaid is null or 0 || service.ApprovedUnits is null or 0 ? 0 : service.PlanPaid.GetValueOrDefault() / (decimal)service.ApprovedUnits;

        /// <summary>
        /// Gives zero for a null service, zero charges or zero units; otherwise 200 in charges over
        /// 8 units gives 25.
        /// </summary>
        public static decimal CalculateBilledCostPerUnit(this Claim.ClaimService service)
        {
            if (service == null || service.Charges == 0 || service.Units == 0)
                return 0;

            return service.Charges / (decimal)service.Units;
        }

        /// <summary>
        /// The middle initial is inserted only when present, giving "First M Last" or "First Last".
        /// </summary>
        public static string MemberFullName(this Claim claim)
        {
            return string.IsNullOrEmpty(claim.MemberMiddleInitial) ? claim.MemberFirstName + " " + claim.MemberLastName
                : $"{claim.MemberFirstName} {claim.MemberMiddleInitial} {claim.MemberLastName}";
        }

        /// <summary>
        /// Builds "Last, First M (ExternalMemberId)" and drops the initial when it is empty.
        /// </summary>
        public static string MemberFullNameLastFirstId(this Claim claim)
        {
            return claim.MemberMiddleInitial.IsNullOrEmpty() 
                ? $"{claim.MemberLastName}, {claim.MemberFirstName} ({claim.ExternalMemberId})"
                : $"{claim.MemberLastName}, {claim.MemberFirstName} {claim.MemberMiddleInitial} ({claim.ExternalMemberId})";
        }

        public static string SubscriberFullName(this Claim claim)
        {
            return string.IsNullOrEmpty(claim.SubscriberMiddleInitial) ? claim.SubscriberFirstName + " " + claim.SubscriberLastName
                : $"{claim.SubscriberFirstName} {claim.SubscriberMiddleInitial} {claim.SubscriberLastName}";
        }

        /// <summary>
        /// Passes the non-emptiness of planName as WhereIf's condition. A line with no BenefitPlan
        /// never equals a non-empty name.
        /// </summary>
        public static IEnumerable<Claim.ClaimService> ByPlanName(this IEnumerable<Claim.ClaimService> services, string planName)
        {
            return services.WhereIf(planName.IsNotNullOrEmpty(), s => s.BenefitPlan?.Name == planName);
        }

        /// <summary>
        /// Keeps lines that carry neither "CD1" nor "18" among their EOP codes; EopMessageCodes
        /// must be non-null.
        /// </summary>
        public static IEnumerable<Claim.ClaimService> NonDuplicate(this IEnumerable<Claim.ClaimService> services)
        {
            return services.Where(s => s.EopMessageCodes.Count == 0 || !s.EopMessageCodes.Any((c) => c == "CD1" || c == "18"));
        }

        /// <summary>
        /// Counts days from CleanDate (or ReceivedDate when there is no clean date) to today's
        /// midnight. The value is fractional when the stored date has a time part, and negative for
        /// a future date.
        /// </summary>
        public static double Age(this Claim claim)
        {
            return (DateTime.Today - (claim.CleanDate ?? claim.ReceivedDate)).TotalDays;
        }

        /// <summary>
        /// Describes a three-character institutional bill type as "facility | classification |
        /// frequency". For example, "111" gives "Hospital | Inpatient (Medicare Part A) | Admit
        /// Through Discharge". Non-institutional claims and an empty bill type give an empty
        /// string.
        /// </summary>
        public static string BillTypeCodeDescription(this Claim claim)
        {
            if (claim.ClaimType != ClaimType.Institutional || String.IsNullOrEmpty(claim.InstitutionalFields?.BillTypeCode))
                return "";

            // A missing character becomes an empty string, so a short code still reaches the
            // switches and falls to their empty defaults.
            var facilityTypeCode = claim.InstitutionalFields.BillTypeCode.Length > 0 ? claim.InstitutionalFields.BillTypeCode.Substring(0, 1) : "";
            var classificationTypeCode = claim.InstitutionalFields.BillTypeCode.Length > 1 ? claim.InstitutionalFields.BillTypeCode.Substring(1, 1) : "";
            var frequencyTypeCode = claim.InstitutionalFields.BillTypeCode.Length > 2 ? claim.InstitutionalFields.BillTypeCode.Substring(2, 1) : "";
            var ret = facilityTypeCode switch
            {
                "1"
                    => "Hospital",
                "2" => "Skilled Nursing",
                "3" => "Home Health",
                "4" => "Religious Nonmedical Health Care Facility (Hospital)",
                "5" => "Religious Nonmedical Health Care Facility (Extended Care)",
                "7" => "Clinic",
                "8" => "Specialty Facility, Hospital ASC Surgery",
                _ => "",
            };
            // Facility digits 1 to 5 share one classification table, and 7 and 8 each have their
            // own. Any other facility gets no classification segment, so "611" gives " | Admit
            // Through Discharge".
            if (facilityTypeCode == "1" || facilityTypeCode == "2" || facilityTypeCode == "3" || facilityTypeCode == "4" || facilityTypeCode == "5")
            {
                ret += " | ";
                ret += classificationTypeCode switch

                {
                    "1" => "Inpatient (Medicare Part A)",
                    "2" => "Inpatient (Medicare Part B)",
                    "3" => "Outpatient",
                    "4" => "Other (Medicare Part B)",
                    "5" => "Level I Intermediate Care",
                    "6" => "Level II Intermediate Care",
                    "7" => "Subacute Inpatient (for use with Revenue Code 019X)",
                    "8" => "Swing Bed For Clinics only",
                    _ => "",
                };
            }
            if (facilityTypeCode == "7")
            {
                ret += " | ";
                ret += classificationTypeCode switch
                {
                    "1" => "Rural Health Clinic",
                    "2" => "Hospital Based or Independent Renal Dialysis Facility",
                    "3" => "Federally Qualified Health Center (FQHC), Free Standing Provider-Based",
                    "4" => "Other Rehabilitation Facility (ORF)",
                    "5" => "Comprehensive Outpatient Rehabilitation Facility (CORF)",
                    "6" => "Community Mental Health Center (CMHC) For Special Facilities Only",
                    _ => ""
                };
            }
            if (facilityTypeCode == "8")
            {
                ret += " | ";
                ret += classificationTypeCode switch
                {
                    "1" => "Nonhospital Based Hospice",
                    "2" => "Hospital Based Hospice",
                    "3" => "Ambulatory Surgical Center Services to Hospital Patients",
                    "4" => "Other Rehabilitation Facility (ORF)",
                    "5" => "Comprehensive Outpatient Rehabilitation Facility (CORF)",
                    "6" => "Community Mental Health Center (CMHC)",
                    _ => ""
                };
            }
            // The frequency segment and its separator are always appended, even when the earlier
            // parts are empty.
            ret += " | ";
            ret += frequencyTypeCode switch
            {
                "0" => "Non-payment/Zero Claim",
                "1" => "Admit Through Discharge",
                "2" => "Interim - First Claim",
                "3" => "Interim-Continuing Claims (Not valid for PPS Bills)",
                "4" => "Interim - Last Claim (Not valid for PPS Bills)",
                "5" => "Late Charge Only (Outpatient claims only",
                "7" => "Replacement of Prior Claim (See adjustment third digit",
                "8" => "Void/Cancel of Prior Claim (See adjustment third digit)",
                "9" => "Final claim for a Home Health PPS Episode",
                _ => ""
            };

            return ret;
        }

        /// <summary>
        /// Shows "revenue/procedure" when both are set, otherwise whichever one is set, otherwise
        /// an empty string; "0450" with "99283" gives "0450/99283".
        /// </summary>
        public static string CodeRevCodeDisplay(this Claim.ClaimService claimService)
        {
            if (claimService == null)
                return "";

            if (claimService.RevenueCode.IsNotNullOrEmpty() &&
                claimService.Code.IsNotNullOrEmpty())
                return claimService.RevenueCode + "/" + claimService.Code;
            if (claimService.RevenueCode.IsNotNullOrEmpty())
                return claimService.RevenueCode;
            if (claimService.Code.IsNotNullOrEmpty())
                return claimService.Code;
            return "";
        }

        /// <summary>
        /// A non-numeric PlaceOfService gives false. A numeric one is true only when it equals one
        /// of the PlaceOfService values listed below.
        /// </summary>
        public static bool IsPosMedicareFacility(this Claim.ClaimService claimService)
        {
            var isPlaceOfServiceFacility = int.TryParse(claimService.PlaceOfService, out var posFacilityNumber);
            if (!isPlaceOfServiceFacility)
                return false;

            var isMedicareFacility = posFacilityNumber
                switch
                {
                    (int) PlaceOfService.Telehealth => true,
                    (int) PlaceOfService.OffCampusOutpatientHospital => true,
                    (int) PlaceOfService.InpatientHospital => true,
                    (int) PlaceOfService.OnCampusOutpatientHospital => true,
                    (int) PlaceOfService.EmergencyRoom => true,
                    (int) PlaceOfService.AmbulatorySurgicalCenter => true,
                    (int) PlaceOfService.MilitaryTreatmentFacility => true,
                    (int) PlaceOfService.SkilledNursingFacility => true,
                    (int) PlaceOfService.Hospice => true,
                    (int) PlaceOfService.AmbulanceLand => true,
                    (int) PlaceOfService.AmbulanceAirOrWater => true,
                    (int) PlaceOfService.InpatientPsychiatricFacility => true,
                    (int) PlaceOfService.PsychiatricFacilityPartialHospitalization => true,
                    (int) PlaceOfService.CommunityMentalHealthCenter => true,
                    (int) PlaceOfService.PsychiatricResidentialTreatmentCenter => true,
                    (int) PlaceOfService.ComprehensiveInpatientRehabilitationFacility => true,
                    _ => false
                };
            return isMedicareFacility;
        }

        /// <summary>
        /// True for five-digit, all-digit codes from 00100 through 01999: "00142" parses to 142 and
        /// matches, while "02000" and "100" do not. The length and digit checks keep int.Parse from
        /// throwing.
        /// </summary>
        public static bool IsAnesthesia(this Claim.ClaimService claimService)
        {
            if (claimService.Code.IsNullOrEmpty())
                return false;
            if (claimService.Code.Length != 5 || !claimService.Code.All(char.IsDigit))
                return false;

            var numericCode = int.Parse(claimService.Code);
            return numericCode is >= 100 and <= 1999;
        }

        /// <summary>
        /// Creates the list on first use and skips codes already present, comparing
        /// case-sensitively, so repeated calls add a code only once.
        /// </summary>
        public static void AddEopMessageCode(this Claim claim, string eopMessageCode)
        {
            if (claim.EopMessageCodes == null)
                claim.EopMessageCodes = new List<string>();
            if (!claim.EopMessageCodes.Contains(eopMessageCode))
                claim.EopMessageCodes.Add(eopMessageCode);
        }

        /// <summary>
        /// Same lazy creation and de-duplication, applied to a single line.
        /// </summary>
        public static void AddEopMessageCode(this Claim.ClaimService claimService, string eopMessageCode)
        {
            if (claimService.EopMessageCodes == null)
                claimService.EopMessageCodes = new List<string>();
            if (!claimService.EopMessageCodes.Contains(eopMessageCode))
                claimService.EopMessageCodes.Add(eopMessageCode);
        }

        /// <summary>
        /// Parses member names or numeric strings, ignoring case. When parsing fails, including for
        /// a null service, placeOfService keeps the enum's default value and that value's display
        /// name is returned.
        /// </summary>
        public static string PlaceOfServiceDescription(this Claim.ClaimService claimService)
        {
            Enum.TryParse(claimService?.PlaceOfService, true, out PlaceOfService placeOfService);
            return placeOfService.GetDisplayName(true);
        }
    }
}
