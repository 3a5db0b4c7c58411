/*
 * Bundles an operation string with encounter submission search parameters and a trading partner
 * id.
 */
namespace Garmelin.Models.ViewModels
{
    public class EncounterSubmissionAction
    {
        public string Operation { get; set; }
        public EncounterSubmissionParameters EncounterSubmissionParameters { get; set; }
        public string TradingPartnerId { get; set; }
    }
}
