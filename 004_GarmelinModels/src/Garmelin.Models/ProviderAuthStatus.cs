/*
 * Authorization states where Approved, Pending and Pass alias Accepted, Requested and Declined by
 * value.
 */
namespace Garmelin.Models;

public enum ProviderAuthStatus
{
    Available = 0,
    Accepted = 1,
    Requested = 2,
    Declined = 3,
    Changed = 4,
    Assigned = 30,
    Approved = Accepted,
    Pending = Requested,
    Pass = Declined,
}
