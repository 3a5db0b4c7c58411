/*
 * Two states with implicit values No = 0 and Transition = 1.
 */
namespace Garmelin.Models;

public enum TransitionDiversionStatus
{
    No,
    Transition
}
