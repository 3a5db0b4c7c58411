/*
 * An assessment of a member on a date, signed by a user and backed by a Form, that also carries
 * the submission state ISubmittable requires. Its submission record type comes from the form's
 * name.
 */
using Garmelin.Common.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class Assessment : BaseEntity, IHasForm, ISubmittable
    {
        public Assessment()
        {
            Submissions = new List<SubmissionInfo>();
        }

        [Required(ErrorMessage = "Member is required.")]
        public MemberInfo Member { get; set; }
        public DateTime Date { get; set; }

        public AppUserInfo Signer { get; set; }

        public DateTime? SignedDate { get; set; }
        public DateTime? OriginalSignedDate { get; set; }

        public Form Form { get; set; }

        public string MigrationId { get; set; }

        public string SourceId => Id;
        /// <summary>
        /// Drops the time of day: a Date at 14:30 gives midnight of the same day.
        /// </summary>
        public DateTime RecordDate => Date.Date;
        public string ReassessmentLateReason { get; set; }

        //ISubmittable
        public SubmissionStatus SubmissionStatus { get; set; }
        public List<string> CurrentErrors { get; set; }
        public SubmissionStatus? CimStatus { get; set; }
        public List<SubmissionInfo> Submissions { get; set; }
        /// <summary>
        /// Form must be set before this is read. Only the two named forms map to a type; any other
        /// name gives null.
        /// </summary>
        public SubmissionRecordType? RecordType =>
            Form.Name switch
            {
                "LTC (SW)" => SubmissionRecordType.SwAssessment,
                "LTC (RN)" => SubmissionRecordType.RnAssessment,
                _ => null,
            };

        public SubmissionRecordChangeType RecordChangeType { get; set; }
    }

    public class ReassessmentLateReason: BaseEntity
    {
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
