/*
 * Submission states 0 to 6. ReadyToSubmit is the default value 0 and displays as "To Submit", and
 * ValidationFailed displays as "Failed Prevalidation".
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum RapsSubmissionStatus
{
    [Display(Name = "To Submit")]   ReadyToSubmit = 0,
    Submitted = 1,
    Accepted = 2,
    Rejected = 3,
    [Display(Name = "To Resubmit")] ToResubmit = 4,
    Excluded = 5,
    [Display(Name = "Failed Prevalidation")] ValidationFailed = 6
}
