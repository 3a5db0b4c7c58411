namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Export Model Data Transfer Object (DTO) for User Task detail drill-down
    /// from UserTaskTotalsByTaskTypeReportViewModel.
    /// </summary>
    public class UserTaskBasicExportModel
    {
        /// <summary>
        /// Task Type
        /// </summary>
        public string TaskType { get; set; }

        /// <summary>
        /// Description / Title of the task
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Status of the Task
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// Member Id
        /// </summary>
        public string MemberId { get; set; }

        /// <summary>
        /// Member Name
        /// </summary>
        public string MemberName { get; set; }

        /// <summary>
        /// Username of the assignee
        /// </summary>
        public string AssignedToUser { get; set; }

        /// <summary>
        /// AssignedToGroup Username
        /// </summary>
        public string AssignedToGroup { get; set; }

        /// <summary>
        /// Due date or Assigned date/time
        /// </summary>
        public DateTime DueDate { get; set; }

        /// <summary>
        /// Scheduled (Appointment) date/time
        /// </summary>
        public DateTime? ScheduledDate { get; set; }

        /// <summary>
        /// Null when ScheduledDate is null. Otherwise it adds the fractional hours: 09:00 with
        /// ScheduledDurationHours 1.5 gives 10:30, and 0 gives the start time itself. It is
        /// computed on each read and cannot be set.
        /// </summary>
        public DateTime? ScheduledEndTime => ScheduledDate?.AddHours(ScheduledDurationHours);

        /// <summary>
        /// Scheduled (Appointment) Duration in hours with minute fractions
        /// </summary>
        public double ScheduledDurationHours { get; set; }

        /// <summary>
        /// Completion date/time
        /// </summary>
        public DateTime? CompletedDate { get; set; }

        /// <summary>
        /// Username who completed the task
        /// </summary>
        public string CompletedByUser { get; set; }

        /// <summary>
        /// Void date and time
        /// </summary>
        public DateTime? VoidedDate { get; set; }

        /// <summary>
        /// Case logic id if available.
        /// </summary>
        public int? CaseLogicId { get; set; }

        /// <summary>
        /// Task creator username
        /// </summary>
        public string Creator { get; set; }
    }
}
