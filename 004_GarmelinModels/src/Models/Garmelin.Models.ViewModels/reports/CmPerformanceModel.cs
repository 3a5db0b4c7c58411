/*
 * Case-management timeliness per member for a reporting window, and a per-care-team summary of
 * those results. Each member row derives due dates by adding the configured day intervals to the
 * last contact, assessment or care plan review. It then checks whether each due date falls in the
 * StartDate–EndDate window and whether the matching current-window date is missing or later. The
 * summary class counts due and late items and turns them into on-time percentages for spreadsheet
 * columns.
 */
using Garmelin.Common.Extensions;

namespace Garmelin.Models.ViewModels
{



    public class CmPerformanceModel
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public string MemberId { get; set; }
        public string ExternalMemberId { get; set; }
        public string FullNameLastFirst { get; set; }
        public string CareTeam { get; set; }
        public DateTime? PreviousMonthContactDate { get; set; }
        /// <summary>
        /// A missing interval adds 0 days, so the due date equals the previous contact date; a
        /// missing previous contact gives null.
        /// </summary>
        public DateTime? CurrentMonthContactDueDate => PreviousMonthContactDate?.AddDays((double)DaysBetweenContact.GetValueOrDefault());
        public DateTime? CurrentMonthContactDate { get; set; }
        /// <summary>
        /// With no contact in the current month the member counts as late whatever the due date.
        /// Otherwise both dates go through ToDateOnly before comparing, e.g. last contact on day 1
        /// plus 30 days is due on day 31, and a contact on day 32 is late.
        /// </summary>
        public bool ContactLate => CurrentMonthContactDate.HasValue ? CurrentMonthContactDate.ToDateOnly() > CurrentMonthContactDueDate.ToDateOnly() : true;
        public DateTime? LastAssessmentDate { get; set; }
        public DateTime? NextAssessmentDate => LastAssessmentDate?.AddDays((double)DaysBetweenAssessment.GetValueOrDefault());
        public DateTime? CurrentMonthAssessmentDate { get; set; }
        /// <summary>
        /// Late only when the assessment is due in the window: a missing current assessment is
        /// late, one done after NextAssessmentDate is late, and when nothing is due it is never
        /// late.
        /// </summary>
        public bool AssessmentLate => AssessmentDueCurrentMonth ? CurrentMonthAssessmentDate is null ? true : CurrentMonthAssessmentDate > NextAssessmentDate : false;
        /// <summary>
        /// A null NextAssessmentDate, from no last assessment, is passed to IsBetween as it is.
        /// </summary>
        public bool AssessmentDueCurrentMonth => NextAssessmentDate.IsBetween(StartDate, EndDate);
        public DateTime? LastCarePlanReview { get; set; }
        public DateTime? NextCarePlanDueDate => LastCarePlanReview?.AddDays((double)DaysBetweenCarePlan.GetValueOrDefault());
        public DateTime? CurrentMonthCarePlanReview { get; set; }
        /// <summary>
        /// Same rule as AssessmentLate, applied to care plan reviews against NextCarePlanDueDate.
        /// </summary>
        public bool CarePlanLate => CarePlanDueCurrentMonth ? CurrentMonthCarePlanReview is null ? true : CurrentMonthCarePlanReview > NextCarePlanDueDate : false;
        public bool CarePlanDueCurrentMonth => NextCarePlanDueDate.IsBetween(StartDate, EndDate);
        public string Plan { get; set; }
        public string ProgramStatusAtEndDate { get; set; }
        public DateTime? ClosedDate { get; set; }
        public int? DaysBetweenContact { get; set; }
        public int? DaysBetweenAssessment { get; set; }
        public int? DaysBetweenCarePlan { get; set; }
    }

    /// <summary>
    /// Totals per care team; the on-time counts are due minus late.
    /// </summary>
    public class CmPerformanceSummaryModel
    {
        public string CareTeam { get; set; }
        public int ContactsDue { get; set; }
        public int ContactsLate { get; set; }
        public int ContactsOnTime => ContactsDue - ContactsLate;
        public XlsColumn ContactsOnTimePercentage
        {
            get {
                // Falls back to 0 when nothing is due, which avoids dividing by zero. E.g. 8 due
                // and 2 late give 6/8 = 0.75, passed as a fraction with the Percentage column
                // option.
                decimal percent = ContactsDue > 0 ? ((decimal)ContactsOnTime / (decimal)ContactsDue) : 0;
                return new XlsColumn("Contacts On Time %", percent, ExcelColumnOptions.Percentage);
            }
        }

        public int AssessmentsDue { get; set; }
        public int AssessmentsLate { get; set; }
        public int AssessmentsOnTime => AssessmentsDue - AssessmentsLate;
        public XlsColumn AssessmentsOnTimePercentage
        {
            get {
                // Same ratio for assessments, 0 when none are due.
                decimal percent = AssessmentsDue > 0 ? ((decimal)AssessmentsOnTime / (decimal)AssessmentsDue) : 0;
                return new XlsColumn("Assessments On Time %", percent, ExcelColumnOptions.Percentage);
            }
        }
        public int CarePlansDue { get; set; }
        public int CarePlansLate { get; set; }
        public int CarePlansOnTime => CarePlansDue - CarePlansLate;
        public XlsColumn CarePlansOnTimePercentage
        {
            get {
                // Same ratio for care plans, 0 when none are due.
                decimal percent = CarePlansDue > 0 ? ((decimal)CarePlansOnTime / (decimal)CarePlansDue) : 0;
                return new XlsColumn("Care Plans On Time %", percent, ExcelColumnOptions.Percentage);
            }
        }
    }
}
