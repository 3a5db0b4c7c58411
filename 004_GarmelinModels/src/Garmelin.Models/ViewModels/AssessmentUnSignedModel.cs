/*
 * Row for an assessment listing. It carries member, form and date details, but has no fields for
 * who signed it or when.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class AssessmentUnSignedModel
    {
        public string Id { get; set; }
        public MemberInfo Member { get; set; }
        public string Type { get; set; }
        public DateTime Date { get; set; }
        public DateTime Created { get; set; }
        public DateTime? Updated { get; set; }
        public string FormId { get; set; }
        public string FormName { get; set; }
    }
}
