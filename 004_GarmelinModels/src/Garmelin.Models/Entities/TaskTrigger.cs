/*
 * Describes what happens when a task fires: which task type to create, who receives it, and how
 * its due date is offset.
 */
namespace Garmelin.Models;

public class TaskTrigger
{
    public string NewTaskTypeId { get; set; }
    public TaskTriggerAssignTo AssignTo { get; set; }
    public string CareTeamRole { get; set; }
    public AppUserInfo DefaultUser { get; set; }
    public string DefaultUserGroup { get; set; }
    /// <summary>
    /// The count, unit, before-or-after flag and reference point together set the due date.
    /// </summary>
    public int DueDateOffsetCount { get; set; } 
    public DueDateUnitType DueDateOffsetUnitType { get; set; }
    public bool DueDateOffsetAfter { get; set; }
    public DueDateCalcFromType DueDateCalcFrom { get; set; }
    public string BenefitPlanId { get; set; }
}
