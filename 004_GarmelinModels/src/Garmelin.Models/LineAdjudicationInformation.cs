/*
 * Holds one payer's adjudication of a service line (paid amount, procedure code, four modifiers,
 * units and paid date) plus its adjustments.
 */
namespace Garmelin.Models
{
    public class LineAdjudicationInformation
    {
        public string PayerId { get; set; }
        public decimal PaidAmount { get; set; }
        public string ProcedureCode { get; set; }
        public string Modifier1 { get; set; }
        public string Modifier2 { get; set; }
        public string Modifier3 { get; set; }
        public string Modifier4 { get; set; }
        public float Units { get; set; }
        public DateTime PaidDate { get; set; }
        /// <summary>
        /// This list is null until assigned; each entry pairs a group and reason code with an
        /// amount.
        /// </summary>
        public List<ClaimAdjustment> ClaimAdjustments { get; set; }
    }

    public class ClaimAdjustment
    {
        public string GroupCode { get; set; }
        public string ReasonCode { get; set; }
        public decimal Amount { get; set; }
    }
}
