/*
 * Pairs an operation name string with the claim it applies to.
 */
namespace Garmelin.Models.ViewModels
{
    public class ClaimAction
    {
        public string Operation { get; set; }
        public Claim Claim { get; set; }
    }
}
