/*
 * Submission record types that wrap assessment or medication data. The data-taking constructors
 * pass the base record a client id, an intake date, an effective date and a change type, then
 * store the payload in Data, and the concrete types set Type. Assessment-based records take the
 * client id from the member's ExternalMemberId and the effective date from the assessment date.
 * The SW record adds a member snapshot, the RN record adds diagnosis codes, and the two medication
 * records carry either a Question or a Medication with a sequence number.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class AssessmentSubmissionRecord : SubmissionRecord<Assessment>
    {
        public AssessmentSubmissionRecord()
        {
        }

        /// <summary>
        /// assessment and its Member must be non-null, since both are dereferenced before the body
        /// runs.
        /// </summary>
        public AssessmentSubmissionRecord(Assessment assessment, DateOnly intakeDate)
            : base(assessment.Member.ExternalMemberId, intakeDate, assessment.Date, assessment.RecordChangeType)
        {
            Data = assessment;
        }
    }

    public class SwAssessmentSubmissionRecord : AssessmentSubmissionRecord
    {
        /// <summary>
        /// Type is set in both constructors, so an instance built empty and filled later reports
        /// the same type as one built from an assessment.
        /// </summary>
        public SwAssessmentSubmissionRecord()
        {
            Type = SubmissionRecordType.SwAssessment;
        }

        public SwAssessmentSubmissionRecord(Assessment assessment, DateOnly intakeDate, SwAssessmentSubmissionMemberInfo member)
            : base(assessment, intakeDate)
        {
            Member = member;
            Type = SubmissionRecordType.SwAssessment;
        }

        public SwAssessmentSubmissionMemberInfo Member { get; set; }
    }

    public class SwAssessmentSubmissionMemberInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Gender? Gender { get; set; }
        public DateTime? BirthDate { get; set; }
        public string MemberId { get; set; }
        public string Phone { get; set; }
        public Address Address { get; set; }
        public string Ethnicity { get; set; }
        public string Language { get; set; }
        public string MedicareId { get; set; }
        public string MedicaidId { get; set; }
        public VeteranRelationship? Veteran { get; set; }
        public string VeteranId { get; set; }
        public DateTime? MedicareBEffectiveDate { get; set; }
        public MaritalStatus? MaritalStatus { get; set; }
       }

    public class RnAssessmentSubmissionRecord : AssessmentSubmissionRecord
    {
        public RnAssessmentSubmissionRecord()
        {
            Type = SubmissionRecordType.RnAssessment;
        }

        public RnAssessmentSubmissionRecord(Assessment assessment, DateOnly intakeDate, IEnumerable<string> diagnosisCodes)
            : base(assessment, intakeDate)
        {
            DiagnosisCodes = diagnosisCodes;
            Type = SubmissionRecordType.RnAssessment;
        }

        public IEnumerable<string> DiagnosisCodes { get; set; }
    }

    /// <summary>
    /// Wraps a single Question from the assessment but is tagged Medication, the same type
    /// MdSubmissionRecord uses.
    /// </summary>
    public class MdAssessmentSubmissionRecord : SubmissionRecord<Question>
    {
        public MdAssessmentSubmissionRecord()
        {
            Type = SubmissionRecordType.Medication;
        }

        public MdAssessmentSubmissionRecord(Assessment assessment, DateOnly intakeDate, Question question)
            : base(assessment.Member.ExternalMemberId, intakeDate, assessment.Date, assessment.RecordChangeType)
        {
            Data = question;
            Type = SubmissionRecordType.Medication;
        }
    }

    public class MdSubmissionRecord : SubmissionRecord<Medication>
    {
        public int Sequence { get; set; }

        public MdSubmissionRecord()
        {
            Type = SubmissionRecordType.Medication;
        }

        /// <summary>
        /// Argument order differs from the base call: effectiveDate comes before intakeDate here
        /// but is passed after it.
        /// </summary>
        public MdSubmissionRecord(SubmissionRecordChangeType recordChangeType, DateTime effectiveDate, DateOnly intakeDate, string clientId, Medication medication, int sequence)
            : base(clientId, intakeDate, effectiveDate, recordChangeType)
        {
            Data = medication;
            Type = SubmissionRecordType.Medication;
            Sequence = sequence;
        }
    }
}
