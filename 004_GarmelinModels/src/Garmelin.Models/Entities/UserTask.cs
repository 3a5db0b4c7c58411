/*
 * Represents a task assigned to a user or group, with its due, scheduled, completed and voided
 * dates, a note, comments and watchers. The constructor starts both collections empty and sets the
 * scheduled duration to one hour, and the derived end time uses that duration.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public class UserTask : BaseEntity
{
    [Required]
    public TaskTypeInfo TaskType { get; set; }

    [StringLength(40, ErrorMessage = "Description is too long.")]
    public string Description { get; set; }

    public string Status { get; set; }
    public MemberInfo MemberInfo { get; set; }
    public AppUserInfo AssignedToUserInfo { get; set; }
    public string AssignedToGroup { get; set; }

    [Required]
    public DateTime DueDate { get; set; }

    public DateTime? ScheduledDate { get; set; }
    public double ScheduledDurationHours { get; set; }

    /// <summary>
    /// Null when the task has no scheduled date. For example, a start of 9:00 with the default 1
    /// hour gives 10:00, and 1.5 gives 10:30.
    /// </summary>
    public DateTime? ScheduledEndTime => ScheduledDate?.AddHours(ScheduledDurationHours);
    public DateTime? ScheduledDateDay => ScheduledDate?.Date;

    public NoteInfo Note { get; set; }
    public DateTime? CompletedDate { get; set; }
    public AppUserInfo CompletedByUserInfo { get; set; }
    public DateTime? VoidedDate { get; set; }

    public int? CaseLogicId { get; set; }
    public AppUserInfo Creator { get; set; }
    public ObservableCollection<TaskComment> Comments { get; set; }

    public List<AppUserInfo> Watchers { get; set; }

    public UserTask() 
    { 
        Comments = new ObservableCollection<TaskComment>();
        Watchers = new List<AppUserInfo>();
        ScheduledDurationHours = 1;
    }
}
