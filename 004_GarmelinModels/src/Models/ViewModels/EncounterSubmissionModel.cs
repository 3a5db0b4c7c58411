/*
 * Defines list views for an encounter submission and for a submission batch, plus a rejection code
 * and description pair. The mapping constructor flattens an EncounterSubmission. It gathers
 * procedure codes according to claim type, copies member, provider, void and amount fields from
 * the encounter, and derives the service date span from its lines. It takes the rejected response
 * codes from the most recent history entry. The parameterless constructor leaves all members at
 * their defaults, so ProcedureCodes is null there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Models.ViewModels
{
    public class RejectionError
    {
        public string Code { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Joins code and description with " - ", as in "A1 - Missing field". A null part becomes
        /// empty text.
        /// </summary>
        public string Display => Code + " - " + Description;
    }
    
    public class EncounterSubmissionModel
    {
        public EncounterSubmissionModel()
        {
        }

        public EncounterSubmissionModel(EncounterSubmission encounterSubmission)
        {
            ProcedureCodes = new List<string>();
            // Institutional submissions list revenue codes first, then line procedure codes, then
            // the principal and other procedure codes from the institutional fields. Every other
            // claim type lists only line procedure codes. Line codes are added without any null
            // filtering.
            if (encounterSubmission.ClaimType == ClaimType.Institutional)
            {
                var institutionalFields = encounterSubmission.GetInstitutionalFields();
                ProcedureCodes.AddRange(encounterSubmission.Encounter.EncounterLines.Select(l => l.RevenueCode));
                ProcedureCodes.AddRange(encounterSubmission.Encounter.EncounterLines.Select(l => l.ProcedureCode));
                if (institutionalFields.PrincipalProcedureCode != null)
                {
                    ProcedureCodes.Add(institutionalFields.PrincipalProcedureCode.Code);
                }

                // Any() needs OtherProcedureCodes to be non-null.
                if (institutionalFields.OtherProcedureCodes.Any())
                {
                    ProcedureCodes.AddRange(institutionalFields.OtherProcedureCodes.Select(c => c.Code));
                }
            }
            else
            {
                ProcedureCodes.AddRange(encounterSubmission.Encounter.EncounterLines.Select(l => l.ProcedureCode));
            }

            Id = encounterSubmission.Id;
            MemberId = encounterSubmission.Encounter.MemberId;
            MemberMiddleName = encounterSubmission.Encounter.MemberMiddleName;
            MemberFirstName = encounterSubmission.Encounter.MemberFirstName;
            MemberLastName = encounterSubmission.Encounter.MemberLastName;
            ExternalMemberId = encounterSubmission.Encounter.ExternalMemberId;
            BillingProvider = encounterSubmission.Encounter.BillingProvider;
            // With no lines, both dates fall back to DateTime.MinValue, because Min and Max would
            // throw on an empty sequence. Otherwise the span runs from the earliest FromDate to
            // the latest ToDate; lines of 3–5 Jan and 1–2 Jan give 1 Jan to 5 Jan.
            FromDate = encounterSubmission.Encounter.EncounterLines.Count > 0 ? encounterSubmission.Encounter.EncounterLines.Min(l => l.FromDate) : DateTime.MinValue;
            ToDate = encounterSubmission.Encounter.EncounterLines.Count > 0 ? encounterSubmission.Encounter.EncounterLines.Max(l => l.ToDate) : DateTime.MinValue;
            Void = encounterSubmission.Encounter.Void;
            ApprovedAmount = encounterSubmission.Encounter.ApprovedAmount;
            IsAccepted = encounterSubmission.IsAccepted;
            Status = encounterSubmission.Status;
            SourceId = encounterSubmission.Encounter.SourceId;
            // Recent() and its Responses are read now, but the Where and Select stay deferred and
            // run each time the sequence is enumerated.
            CurrentRejectionErrorCodes = encounterSubmission.History.Recent()
                .Responses.Where(e => e.Status == Edi837SubmissionResponseStatus.Rejected).Select(e => e.StatusCode);
        }

        public string Id { get; set; }
        public string MemberId { get; set; }
        public string MemberFirstName { get; set; }
        public string MemberLastName { get; set; }
        public string MemberMiddleName { get; set; }
        public string ExternalMemberId { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public bool Void { get; set; }
        public decimal ApprovedAmount { get; set; }
        public List<string> ProcedureCodes { get; set; }
        public bool IsAccepted { get; set; }
        public Edi837SubmissionStatus? Status { get; set; }
        public string SourceId { get; set; }
        public IEnumerable<string> CurrentRejectionErrorCodes { get; set; }
    }

    public class EncounterSubmissionBatchModel
    {
        public string Id { get; set; }
        public string FunctionalGroupControlNumber {get; set;}
        public EncounterSubmissionBatchType Type { get; set; }
        public string TradingPartnerName { get; set; }
        public string SubmissionConfigName { get; set; }

        public DateTime CreatedDate { get; set; }
        public DateTime? TransferDate { get; set; }
        public bool Test { get; set; }
    }
}
