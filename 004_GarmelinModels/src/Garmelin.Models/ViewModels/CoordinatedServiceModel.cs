/*
 * Describes one coordinated service: its procedure code range, modifier, unit definition, per-unit
 * cost and a prior authorization number.
 */
namespace Garmelin.Models.ViewModels

{
    public class CoordinatedServiceModel
    {
        public string Display { get; set; }
        public string ProcedureCodeStart { get; set; }
        public string ProcedureCodeEnd { get; set; }
        public decimal CostPerUnit { get; set; }
        public string Modifier { get; set; }
        public string Description { get; set; }
        public UnitDefinition UnitDefinition { get; set; }
        public string PriorAuthorizationNumber { get; set; }
    }
}
