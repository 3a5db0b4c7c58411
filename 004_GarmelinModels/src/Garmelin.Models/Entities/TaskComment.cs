/*
 * Holds one comment on a task: its text, creation time and author.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public class TaskComment
{
    public string Narrative { get; set; }

    public DateTime CreatedDate { get; set; }

    public AppUserInfo CreatedByUserInfo { get; set; }
}
