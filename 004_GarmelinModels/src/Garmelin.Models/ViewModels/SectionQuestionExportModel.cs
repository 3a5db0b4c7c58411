/*
 * Export row for one form section of a member's assessment. It holds dates and names, and its
 * question columns as XlsColumn entries.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class SectionQuestionExportModel
    {
        public DateTime AssessmentDate { get; set; }
        public DateTime? SignedDate { get; set; }
        public string FormName { get; set; }
        public string MemberId { get; set; }
        public string MemberName { get; set; }
        public string SectionName { get; set; }
        public IEnumerable<XlsColumn> Questions { get; set; }
    }
}
