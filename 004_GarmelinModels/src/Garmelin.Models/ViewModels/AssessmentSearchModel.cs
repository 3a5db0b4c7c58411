/*
 * Flat row for assessment search results. It holds member, form, creation, update and signature
 * details, plus the submission status and a submittable flag. Updated, SignedDate and
 * SubmissionStatus are nullable, so they can stay empty when absent.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class AssessmentSearchModel
    {
        public string Id { get; set; }
        public MemberInfo Member { get; set; }
        public string MemberFullName { get; set; }
        public string Type { get; set; }
        public DateTime Date { get; set; }
        public string CreatedBy { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Updated { get; set; }
        public string FormId { get; set; }
        public string FormName { get; set; }
        public string SignedBy { get; set; }
        public DateTime? SignedDate { get; set; }
        public SubmissionStatus? SubmissionStatus { get; set; }
        public bool Submittable { get; set; }
    }
}
