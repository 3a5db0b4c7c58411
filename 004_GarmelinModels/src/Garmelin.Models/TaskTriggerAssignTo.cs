/*
 * Assignment targets numbered 0 to 4, with CurrentTaskUser as the default.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum TaskTriggerAssignTo
{
    CurrentTaskUser = 0,
    UserCompletingTask = 1,
    DefaultUser = 2,
    UserGroup = 3,
    CareTeam = 4
}
