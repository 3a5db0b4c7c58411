/*
 * Summarizes a user task: its id, type, due date and assignee, copied from a UserTask.
 */
namespace Garmelin.Models;

public class UserTaskInfo
{
    public string Id { get; set; }
    public TaskTypeInfo TaskType { get; set; }
    public DateTime DueDate { get; set; }
    public AppUserInfo AssignedTo { get; set; }

    public UserTaskInfo()
    {
    }

    public UserTaskInfo(UserTask userTask)
    {
        Id = userTask.Id;
        TaskType = userTask.TaskType;
        DueDate = userTask.DueDate;
        // Copies only the individual assignee. AssignedToGroup is not carried over.
        AssignedTo = userTask.AssignedToUserInfo;
    }
}
