/*
 * Compares the expected payment with the capitation payment for one member and month of service.
 * Difference is derived as expected minus paid, and Description says which way the balance runs.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class MemberCapitationPaymentDiscrepancyExportModel
    {
        [Display(Name = "AGENT CODE")]
        public string AgentCode { get; set; }

        [Display(Name = "SSN")]
        public string Ssn { get; set; }

        [Display(Name = "LAST NAME")]
        public string LastName { get; set; }

        [Display(Name = "FIRST NAME")]
        public string FirstName { get; set; }

        [Display(Name = "DOB")]
        public string DateOfBirth { get; set; }

        [Display(Name = "MEDICAID ID")]
        public string MedicaidId { get; set; }

        [Display(Name = "MONTH OF SERVICE")]
        public string MonthOfService { get; set; }

        [Display(Name = "AGE CAT")]
        public string AgeCategory { get; set; }

        [Display(Name = "EXPECTED PAYMENT")]
        public decimal ExpectedPayment { get; set; }

        [Display(Name = "CAPITATION PAYMENT")]
        public decimal CapitationPayment { get; set; }

        /// <summary>
        /// Has no Display attribute, unlike the other derived value, so any label comes from its
        /// property name.
        /// </summary>
        public string Description
        {
            get
            {
                // A positive difference gives State Owes. Zero or a negative difference gives
                // State to Recoup, so an exact match is also labeled recoup. Example: expected 500
                // and paid 450 give 50, which is labeled State Owes.
                return Difference > 0 ? "State Owes" : "State to Recoup";
            }
        }

        [Display(Name = "DIFFERENCE")]
        public decimal Difference
        {
            get
            {
                // Computed on each read from the two stored amounts. Decimal keeps money amounts
                // exact.
                return ExpectedPayment - CapitationPayment;
            }
        }

        /// <summary>
        /// OneMonth and Pend are plain strings with no Display attribute.
        /// </summary>
        public string OneMonth { get; set; }

        public string Pend { get; set; }
    }
}
