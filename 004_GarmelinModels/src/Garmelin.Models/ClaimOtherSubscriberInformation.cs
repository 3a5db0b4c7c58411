/*
 * Holds another payer's responsibility, name, id, claim control number and reference id for a
 * claim.
 */
namespace Garmelin.Models
{
    public class ClaimOtherSubscriberInformation
    {
        public PayerResponsibility PayerResponsibility { get; set; }
        public string PayerName { get; set; }
        public string PayerId { get; set; }
        public string ClaimControlNumber { get; set; }
        public string ReferenceId { get; set; }
    }
}
