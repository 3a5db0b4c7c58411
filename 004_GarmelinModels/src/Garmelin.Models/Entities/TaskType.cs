/*
 * Defines a task type with its allowed statuses, trigger and flags. The constructor starts
 * StatusList empty rather than null.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public class TaskType : BaseEntity
{
    public string Name { get; set; }
    public List<string> StatusList { get; set; }
    public bool Schedulable { get; set; }
    public TaskTrigger Trigger { get; set; }
    public bool Active { get; set; }

    public TaskType() { StatusList = new List<string>(); }
}
