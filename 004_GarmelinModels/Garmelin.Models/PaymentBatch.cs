namespace Garmelin.Models;

// Entities and values the library components (jobs L1–L30) use and the first commit does not hold.

/// <summary>A batch of payments; searched by name (PaymentBatchComboBox).</summary>
public class PaymentBatch : BaseEntity { }
