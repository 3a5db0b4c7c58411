/*
 * Records one EDI 837 submission for a payload of type T: its date, status and batch id, plus the
 * errors and responses tied to it. The error and response classes both carry batch id, submission
 * id, line number and response type fields.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class Edi837SubmissionHistory<T>
    {
        public DateTime Date { get; set; }
        public T Data { get; set; }
        public Edi837SubmissionStatus Status { get; set; }
        public string Edi837SubmissionBatchId { get; set; }
        public List<Edi837SubmissionError> Errors { get; set; }
        public List<Edi837EncounterSubmissionResponse> Responses { get; set; }

        /// <summary>
        /// Starts both lists empty, so results can be added without null checks.
        /// </summary>
        public Edi837SubmissionHistory()
        {
            Errors = new List<Edi837SubmissionError>();
            Responses = new List<Edi837EncounterSubmissionResponse>();
        }
    }

    public class Edi837SubmissionError
    {
        public string Edi837PSubmissionBatchId { get; set; }
        public string Edi837SubmissionId { get; set; }
        public int? LineNumber { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDescription { get; set; }
        public Edi837SubmissionErrorSeverity Severity { get; set; }
        public string Tcn { get; set; }
        public Edi837SubmissionResponseType? ResponseType { get; set; }
    }

    public class Edi837EncounterSubmissionResponse
    {
        public string Edi837PSubmissionBatchId { get; set; }
        public string Edi837SubmissionId { get; set; }
        public string BillingProviderName { get; set; }
        public string BillingProviderNpi { get; set; }
        public Edi837SubmissionResponseStatus Status { get; set; }
        public string StatusCode { get; set; }
        public string StatusDescription { get; set; }
        public string Icn { get; set; }
        public int? LineNumber { get; set; }
        /// <summary>
        /// Severity is nullable on a response but not on an error, so a response may carry no
        /// severity at all.
        /// </summary>
        public Edi837SubmissionErrorSeverity? Severity { get; set; }
        public Edi837SubmissionResponseType? ResponseType { get; set; }
    }
}
