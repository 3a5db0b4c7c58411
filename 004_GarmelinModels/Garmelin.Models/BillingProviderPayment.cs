namespace Garmelin.Models;

// A payment of a payment batch to one billing provider (the portal's Payments grid on /claim).
public class BillingProviderPayment : BaseEntity
{
    public string PaymentBatchId { get; set; }
    public PaymentBatchStatus Status { get; set; }
    public PaymentType PaymentType { get; set; }
    public string ReferenceNumber { get; set; }
    public BillingProviderInfo BillingProvider { get; set; }
    public List<string> ProviderInvoiceIds { get; set; } = new();
    public List<string> ClaimIds { get; set; } = new();
    public decimal Payment { get; set; }
    public bool EopGenerated { get; set; }
}
