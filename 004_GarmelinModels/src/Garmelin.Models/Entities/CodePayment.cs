/*
 * Payment rules that price procedure codes by range. The extension methods decide whether a
 * claimed procedure code and modifier fall under an ICodePayment rule. CodePayment holds that
 * rule's range, modifier, amount and flags, and prices a claim service as approved units times
 * Amount.
 */
using Microsoft.VisualBasic;
using System.Text.Json.Serialization;
using static Garmelin.Models.Claim;
using Garmelin.Models.ViewModels;
using Garmelin.Master.Models;

namespace Garmelin.Models
{
    public static class ICodePaymentExtensions
    {
        public static string DisplayNameCode(this ICodePayment value)
        {
            // A range whose start equals its end is shown as one code, so "99201"/"99205" gives
            // "Desc (99201-99205)" but "99201"/"99201" gives "Desc (99201)".
            var code = value.ProcedureCodeStart != value.ProcedureCodeEnd ? value.ProcedureCodeStart + "-" + value.ProcedureCodeEnd : value.ProcedureCodeStart;
            return value.Description + " (" + code + ")";
        }
        public static bool ContainsProcedureCode(this ICodePayment codePayment, string code)
        {
            if (codePayment.IsNumeric)
            {
                // For numeric-only rules, any non-digit such as "A1234" rejects the code before
                // the range check.
                var nonNumeric = code.Any(c => !char.IsDigit(c));
                if (nonNumeric) return false;
            }
            // The range is inclusive at both ends and compared as strings, not numbers, so "9"
            // sorts after "10".
            return code.CompareTo(codePayment.ProcedureCodeStart) >= 0 && code.CompareTo(codePayment.ProcedureCodeEnd) <= 0;
        }
        /// <summary>
        /// Match procedure codes that may include alpha characters (or might not)
        /// </summary>
        public static bool Contains(this ICodePayment codePayment, string procedureCode, string modifier)
        {
            // Null modifiers on either side count as empty and the match ignores case, so a rule
            // with no modifier matches only codes sent without one.
            var cpCode = codePayment.Modifier ?? "";
            if (modifier == null) modifier = "";
            return codePayment.ContainsProcedureCode(procedureCode) && cpCode.ToUpper() == modifier.ToUpper();
        }
    }

    public class CodePayment : ICodePayment, ICodeRange
    {
        public string Description { get; set; }
        public string ProcedureCodeStart { get; set; }
        public string ProcedureCodeEnd { get; set; }

        public string? RevenueCodeStart { get; set; }
        public string? RevenueCodeEnd { get; set; }
        public string? Modifier { get; set; }

        public decimal Amount { get; set; }
        public bool Pend { get; set; } = false;
        /// <summary>
        /// True means use price listed in Amount. False means use price listed on claim instead.
        /// </summary>
        public bool OverrideBilledAmount { get; set; } = false;
        public PaymentMethodType? PaymentMethod { get; set; }
        public List<string> EopMessages { get; set; } = new();
        /// <summary>
        /// True if the procedure code must be numeric
        /// </summary>
        public bool IsNumeric { get; set; } = false;

        



        public ResultValue<decimal> CalculatePayment(ClaimService claimService, List<Modifier> modifierAdjustments)
        {
            // A null ApprovedUnits counts as zero; for example, 3 units at 25.00 gives 75.00. The
            // result always reports success.
            return new ResultValue<decimal>(data: (decimal)(claimService.ApprovedUnits ?? 0) * Amount, 
                success: true, 
                errorType: ErrorType.Unknown);
        }
    }
}
