/*
 * Holds an optional payment status, payment reference, payment date and payment batch.
 */
namespace Garmelin.Models
{
    public class VoidInfo
    {
        public ClaimPaymentStatus? PaymentStatus { get; set; }
        public string PaymentReference { get; set; }
        public DateTime? PaymentDate { get; set; }
        public string PaymentBatch { get; set; }
    }
}
