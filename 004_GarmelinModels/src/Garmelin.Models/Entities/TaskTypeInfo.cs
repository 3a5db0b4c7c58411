/*
 * Holds a compact copy of a task type's id, name, statuses, schedulability and trigger, which can
 * be built from a TaskType.
 */
namespace Garmelin.Models;

public class TaskTypeInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
    public List<string> StatusList { get; set; }

    public bool Schedulable { get; set; }
    public TaskTrigger Trigger { get; set; }

    public TaskTypeInfo()
    {
    }

    public TaskTypeInfo(TaskType taskType)
    {
        Id = taskType.Id;
        Name = taskType.Name;
        // Assigns the same list reference, so a change made through either object shows in both.
        StatusList = taskType.StatusList;
        Schedulable = taskType.Schedulable;
        Trigger = taskType.Trigger;
    }

}
