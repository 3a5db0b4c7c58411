/*
 * A named claim batch holding a status, its claims as strings, a search string, claim statuses and
 * optional start and end dates.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    [Display(Name = "Claim Batch")]
    public class ClaimBatch : BaseEntity
    {
        public ClaimBatch()
        {
            // Only Claims starts as an empty list; ClaimStatuses stays null until assigned.
            Claims = new List<string>();
        }

        public string Name { get; set; }
        public ClaimBatchStatus Status { get; set; }
        public List<string> Claims { get; set; }
        public string SearchString { get; set; }
        public List<ClaimStatus> ClaimStatuses { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
