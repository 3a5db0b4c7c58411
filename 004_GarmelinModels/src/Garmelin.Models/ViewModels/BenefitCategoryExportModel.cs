/*
 * Flat export row describing a benefit category: procedure and revenue code ranges, modifiers,
 * unit and frequency defaults, reimbursement and cost figures, an age limit, and claim grouping
 * fields. Most flags and numbers are nullable, so a row can leave them blank.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class BenefitCategoryExportModel
    {
        /// <summary>
        /// The Display attribute names this column BenefitCategory for any consumer that reads
        /// DataAnnotations display names.
        /// </summary>
        [Display(Name = "BenefitCategory")]
        public string BenefitCategoryName { get; set; }
        public string GlSubAccount { get; set; }
        public string Description { get; set; }
        public string ProcedureCodeStart { get; set; }
        public string ProcedureCodeEnd { get; set; }
        public string RevenueCodeStart { get; set; }
        public string RevenueCodeEnd { get; set; }
        public string Modifier { get; set; }
        public string ModifierGroupCode { get; set; }
        public bool? DoesNotRequireAuthorization { get; set; }
        public string UnitDefinition { get; set; }
        public string InputUnitDefinitionDefault { get; set; }
        public string DefaultFrequencyInterval { get; set; }
        public bool? AdjudicateAgainstDatesOnly { get; set; }
        public decimal? Reimbursement { get; set; }
        public int? MaxAge { get; set; }
        public bool? Coordinated { get; set; }
        public string IncludedWith { get; set; }
        public string ClaimType { get; set; }
        public string BillTypeGroup { get; set; }
        public string POS { get; set; }
        public decimal? EstimatedCostPerClaim { get; set; }

        public string ServiceType { get; set;}
    }
}
