/*
 * An export row of per-member totals by service month, one per payer category. Display names give
 * the headers, and Total adds the four categories.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class PaymentTypeSummaryByServiceMonthModel
    {
        public string Member { get; set; }
        [Display(Name = "Service Month")]
        public DateTime ServiceMonth { get; set; }
        [Display(Name = "Medicare A/B")]
        public decimal MedicareABTotal { get; set; }
        [Display(Name = "Medicare D")]
        public decimal MedicareDTotal { get; set; }
        [Display(Name = "Medicaid")]
        public decimal MedicaidTotal { get; set; }
        [Display(Name = "Private Pay")]
        public decimal PrivatePayTotal { get; set; }
        /// <summary>
        /// Summed on each read and never stored, e.g. 50 + 0 + 200 + 10 = 260.
        /// </summary>
        public decimal Total { get { return MedicareABTotal + MedicareDTotal + MedicaidTotal + PrivatePayTotal; } }
    }
}
