namespace Garmelin.Models.ViewModels;

// A payment batch's EOP of a billing provider (the Payments grid on /invoice).
public class EopFile
{
    public string PaymentBatchId { get; set; }
    public DateTime BatchDate { get; set; }
}
