/*
 * Claim outcomes 0 to 3, with Approved as the default value 0.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels;

public enum ClaimApprovalStatus
{
    Approved = 0,
    Denied = 1,
    Partial = 2,
    [Display(Name = "In Process")] InProcess = 3
}
