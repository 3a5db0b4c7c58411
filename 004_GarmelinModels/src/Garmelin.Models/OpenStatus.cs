/*
 * Two states, Active = 1 and Maintenance = 2; the default value 0 is unnamed.
 */
namespace Garmelin.Models;

public enum OpenStatus
{
    Active = 1,
    Maintenance = 2,
}
