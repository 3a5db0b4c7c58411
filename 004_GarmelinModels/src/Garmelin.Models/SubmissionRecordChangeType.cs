/*
 * Change kinds with implicit values 0 to 3; note that None is 3, not the default 0.
 */
namespace Garmelin.Models;

public enum SubmissionRecordChangeType
{
    Add,
    Delete,
    Unknown,
    None
}
