using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    /// <summary>
    /// Contains a list of procedures, billing codes, payment categories, descriptions, prices and,
    /// potentially other useful data.
    /// </summary>
    public class FeeSchedule : BaseEntity
    {
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Flag whether to use an external repricer (e.g. Optum) if the claim contains no services with a
        /// procedure code applicable to this fee schedule.
        /// </summary>
        public bool UseExternalRepricer { get; set; } = false;

        /// <summary>
        /// Specifies the procedure code year this fee schedule is based on, e.g. 2021
        /// </summary>
        public string? ProcedureCodeYear { get; set; }

        /// <summary>
        /// Starts as an empty list, so code can add to it or enumerate it without a null check.
        /// </summary>
        public List<CodePayment> CodePayments { get; set; } = new List<CodePayment>();
    }

    /// <summary>
    /// Lightweight reference to a fee schedule holding only its Id and Name.
    /// </summary>
    public class FeeScheduleInfo
    {
        public FeeScheduleInfo()
        {
            
        }
        /// <summary>
        /// Copies only Id and Name; the code payments are not carried over.
        /// </summary>
        public FeeScheduleInfo(FeeSchedule feeSchedule)
        {
            Id = feeSchedule.Id;
            Name = feeSchedule.Name;
        }
        public string Id { get; set; }
        public string Name { get; set; }

    }
}
