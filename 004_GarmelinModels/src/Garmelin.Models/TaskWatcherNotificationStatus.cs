/*
 * Notification modes where the default value 0 is Disabled.
 */
namespace Garmelin.Models;

public enum TaskWatcherNotificationStatus
{
    Disabled = 0,
    Test = 1,
    Enabled = 2
}
