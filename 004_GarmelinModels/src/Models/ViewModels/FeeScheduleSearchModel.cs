/*
 * Fee schedule search row with id, name, procedure code year and an external pricer flag.
 */
namespace Garmelin.Models.ViewModels
{
    public class FeeScheduleSearchModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string ProcedureCodeYear { get; set; }
        public bool UseExternalPricer { get; set; }
    }
}
