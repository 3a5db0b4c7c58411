/*
 * Groups projection, payment and adjustment rows of one row type for export.
 */
namespace Garmelin.Models.ViewModels
{
    public class PaymentTypeSummariesExport<T>
    {
        public IEnumerable<T> Projections { get; set; }
        public IEnumerable<T> Payments { get; set; }
        public IEnumerable<T> Adjustments { get; set; }
    }
}
