/*
 * Declares two flat row models for claim batch and payment batch search results, each with a full
 * and short id, name, status, creator and creation date; claim batch rows add a claim count, and
 * payment batch rows add a payment amount and an optional transfer date.
 */
using Garmelin.Models.Search;
using System;

namespace Garmelin.Models.ViewModels
{
    public class ClaimBatchSearchModel
    {
        public string     Id { get; set; }
        public string     IdShort { get; set; }
        public string     Name { get; set; }
        public int        ClaimCount { get; set; }
        public ClaimBatchStatus Status { get; set; }
        public string     CreatedByUserName { get; set; }
        public DateTime   CreatedDate { get; set; }

        public ClaimBatchSearchModel() { }
    }

    public class PaymentBatchSearchModel
    {
        public string              Id { get; set; }
        public string              IdShort { get; set; }
        public string              Name { get; set; }
        public decimal             Payment { get; set; }
        public PaymentBatchStatus  Status { get; set; }
        public string              CreatedByUserName { get; set; }
        public DateTime            CreatedDate { get; set; }
        public DateTime?           TransferDate { get; set; }

        public PaymentBatchSearchModel() { }
    }
}
