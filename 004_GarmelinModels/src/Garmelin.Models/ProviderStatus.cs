/*
 * Provider states 1 to 5; Display labels read "Inactive" for InActive and "Needs Review" for
 * NeedsReview.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum ProviderStatus
{
    Pending = 1,
    Approved = 2,
    [Display(Name = "Inactive")] InActive = 3,
    Suspended = 4,
    [Display(Name = "Needs Review")] NeedsReview = 5,
}
