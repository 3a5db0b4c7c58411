/*
 * Stores a member's last contact, assessment and care-plan review dates and the interval in days
 * for each. From these it derives each next due date as the last date plus the interval. The
 * derived dates are computed on every read, so they follow later changes to the stored values. The
 * scheduled-task dates are stored separately and are not compared here.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class MemberDueDatesModel
    {
        public string Id { get; set ; }
        public string ExternalMemberId { get; set; }

        public string FullNameLastFirst { get; set; }

        public string Plans { get; set; }

        public string CareTeam { get; set; }

        public DateTime? LastContactDate { get; set; }

        public string CareStatus { get; set; }
        
        public DateTime? LastAssessmentDate { get; set; }

        public DateTime? LastCarePlanReview { get; set; }

        /// <summary>
        /// Interval added to LastContactDate; a null interval counts as zero days.
        /// </summary>
        public int? DaysBetweenContact { get; set; }
        
        public int? DaysBetweenAssessment { get; set; }

        public int? DaysBetweenCarePlan { get; set; }

        public DateTime? NextContactDate
        {
            get
            {
                // With no last contact the result is null. Otherwise a null interval adds nothing,
                // so the next date equals the last one. Example: last contact on day D with an
                // interval of 30 gives D plus 30 days.
                return LastContactDate.HasValue ? LastContactDate.Value.AddDays(DaysBetweenContact.GetValueOrDefault()) : null;
            }
        }
        
        public DateTime? NextAssessmentDate
        {
            get
            {
                // Same rule for assessments: null when there is no last assessment, otherwise last
                // plus the interval or plus zero.
                return LastAssessmentDate.HasValue ? LastAssessmentDate.Value.AddDays(DaysBetweenAssessment.GetValueOrDefault()) : null;
            }
        }
        
        public DateTime? NextCarePlanReviewDate
        {
            get
            {
                // Same rule for care-plan reviews, using DaysBetweenCarePlan.
                return LastCarePlanReview.HasValue ? LastCarePlanReview.Value.AddDays(DaysBetweenCarePlan.GetValueOrDefault()) : null;
            }
        }

        public DateTime? ContactTaskScheduledDate { get; set; }

        public DateTime? AssessmentTaskScheduledDate { get; set; }

        public DateTime? CarePlanTaskScheduledDate { get; set; }       

    }
}
