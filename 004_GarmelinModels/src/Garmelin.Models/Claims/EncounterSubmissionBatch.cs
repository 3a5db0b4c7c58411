/*
 * Describes an outgoing encounter submission batch, with its group control number, type, transfer
 * date, trading partner, configuration and test flag. Also describes a response received for a
 * batch, which names that batch by string id and carries per-encounter errors and responses.
 */
using Garmelin.Master.Common.Interfaces;
using System;
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class EncounterSubmissionBatch : BaseEntity, ISubmissionBatch
    {
        public string FunctionalHeaderGroupControlNumber { get; set; }
        public EncounterSubmissionBatchType Type { get; set; }
        public DateTime? TransferDate { get; set; }

        public TradingPartnerInfo TradingPartner { get; set; }
        public SubmissionConfiguration SubmissionConfig { get; set; }

        public bool Test { get; set; }
    }

    public class EncounterSubmissionBatchResponse : BaseEntity
    {
        public EncounterSubmissionBatchResponse()
        {
            // Both lists start empty so response parsing can append without null checks.
            EncounterSubmissionErrors = new List<Edi837SubmissionError>();
            EncounterSubmissionResponses = new List<Edi837EncounterSubmissionResponse>();
        }

        public List<Edi837SubmissionError> EncounterSubmissionErrors { get; set; }
        public List<Edi837EncounterSubmissionResponse> EncounterSubmissionResponses { get; set; }

        public string RemoteFilename { get; set; }
        public Edi837SubmissionResponseType ResponseType { get; set; }
        public string EncounterSubmissionBatchId { get; set; }
    }
}
