/*
 * Result error kinds: Unknown is the default 0 and OptimisticConcurrency is 1.
 */
namespace Garmelin.Models.ViewModels;

public enum ErrorType
{
    Unknown,
    OptimisticConcurrency
}
