/*
 * Saved and WaitingToBeSubmitted alias NotSubmitted at the default value 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum SubmissionStatus
{
    [Display(Name = "Not Submitted")] NotSubmitted = 0,
    Submitted = 1,
    Accepted = 2,
    Error = 3,
    Resubmit = 4,
    Canceled = 5,
    Saved = NotSubmitted,
    WaitingToBeSubmitted = NotSubmitted
}
