/*
 * Validation message tied to the record it came from, which can be an encounter submission, a note
 * or a claim. Each constructor records that record's id, a member label from its formatting
 * helper, a date, the message and the error type. Only the submission form also sets
 * EncounterSubmissionId.
 */
using System;
using System.Linq;

namespace Garmelin.Models.ViewModels
{
    public class EncounterSubmissionValidationError
    {
        public EncounterSubmissionValidationError()
        {
        }

        public EncounterSubmissionValidationError(EncounterSubmission encounterSubmission, string message,
            EncounterSubmissionValidationErrorType errorType)
        {
            SourceId = encounterSubmission.Encounter.SourceId;
            EncounterSubmissionId = encounterSubmission.Id;
            MemberName = encounterSubmission.FormatFullNameLastFirstId();
            // Expects at least one encounter line, since Min over an empty sequence throws.
            Date = encounterSubmission.Encounter.EncounterLines.Min(l => l.FromDate);
            Message = message;
            ErrorType = errorType;
        }

        public EncounterSubmissionValidationError(Note note, string message,
            EncounterSubmissionValidationErrorType errorType)
        {
            SourceId = note.Id;
            // Notes and claims are not submissions, so the submission id stays null and SourceId
            // carries their own id.
            EncounterSubmissionId = null;
            MemberName = note.MemberInfo.FormatFullNameLastFirstId();
            Date = note.NoteDate;
            Message = message;
            ErrorType = errorType;
        }

        public EncounterSubmissionValidationError(Claim claim, string message,
            EncounterSubmissionValidationErrorType errorType)
        {
            SourceId = claim.Id;
            EncounterSubmissionId = null;
            MemberName = claim.MemberFullNameLastFirstId();
            Date = claim.FromDate;
            Message = message;
            ErrorType = errorType;
        }

        public string SourceId { get; set; }
        public string EncounterSubmissionId { get; set; }
        public string MemberName { get; set; }
        public DateTime? Date { get; set; }
        public string Message { get; set; }
        public EncounterSubmissionValidationErrorType? ErrorType { get; set; }
    }
}
