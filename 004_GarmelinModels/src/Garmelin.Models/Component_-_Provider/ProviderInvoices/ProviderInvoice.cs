/*
 * An invoice entity for a billing provider that tracks import status, record counts and service
 * date range. Its billed total is computed from the imported records.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Models
{
    public class ProviderInvoice : BaseEntity
	{
        public string Name { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public ProviderInvoiceStatus Status { get; set; }
        public int RecordCount { get; set; }
        public int SuccessCount { get; set; }

        public DateTime? FirstDos { get; set; }
		public DateTime? LastDos { get; set; }
		/// <summary>
		/// Recomputed on every read. A null Records list gives 0 instead of throwing.
		/// </summary>
		public decimal BilledAmount => Records?.Sum(r => r.BilledAmount) ?? 0;
		public List<ProviderInvoiceImportRecord> Records { get; set; }
        public string Note { get; set; }

        public ProviderInvoice() { }
    }
}
