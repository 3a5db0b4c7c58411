/*
 * One payment contract assigned under a benefit plan, with a date range, priority and optional
 * sequestration percentage. It is validated through data-annotation attributes.
 */
using Garmelin.Models.DataAnnotations;
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class AssignedPaymentContract : IHasStartEndDate
    {
        [Required(ErrorMessage = "Benefit Plan is required.")]
        public BenefitPlanInfo BenefitPlan { get; set; }

        [Required(ErrorMessage = "Start Date is required.")]
        public DateTime StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Validation here relies on the custom attribute, because a Guid is a value type and can
        /// never be null for Required to catch.
        /// </summary>
        [RequireNonDefault(ErrorMessage = "Payment Contract is required.")]
        public Guid PaymentContractGuid { get; set; }
        public string PaymentContractName { get; set; }

        public int Priority { get; set; }
        public decimal? SequestrationPercentage { get; set; }

        public AssignedPaymentContract()
        {
            // Sets the default start to the local date at midnight when the object is built.
            StartDate = DateTime.Today;
        }
    }
}
