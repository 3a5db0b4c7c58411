/*
 * A flat export row per member that sets payment figures beside authorization totals for the
 * month. Every value is stored as given, and none is computed here.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class PaymentsToAuthsByMemberExportModel
    {
        /// <summary>
        /// The Display name sets the export header to "MemberId" in place of the property name.
        /// </summary>
        [Display(Name = "MemberId")]
        public string ExternalMemberId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Ssn { get; set; }
        public string MedicaidId { get; set; }
        public DateTime? BirthDate { get; set; }
        public string PaymentGroup { get; set; }
        public decimal PaymentGroupRate { get; set; }
        public decimal SeventySeventhPercentOfRate { get; set; }
        public decimal? ProjectedPaymenForMonth { get; set; }
        public decimal? PaymentTotalForMonth { get; set; }
        public decimal AuthTotalForMonth { get; set; }
        public decimal DifferenceBetweenAuthTotalAndSeventySeventh { get; set; }
        public string CaseManager1 { get; set; }
        public string CaseManager2 { get; set; }
    }
}
