/*
 * Two submission kinds: Assessment = 0, and CareStatus = 1, labelled "Care Status".
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum SubmissionType
{
    Assessment,
    [Display(Name = "Care Status")]CareStatus
}
