/*
 * Carries only an operation name string for a claim batch.
 */
namespace Garmelin.Models.ViewModels
{
    public class ClaimBatchAction
    {
        public string Operation { get; set; }
    }
}
