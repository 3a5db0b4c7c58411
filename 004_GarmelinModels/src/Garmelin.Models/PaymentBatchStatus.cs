/*
 * Batch states where Open is the default value 0 and Closed is 1.
 */
namespace Garmelin.Models;

public enum PaymentBatchStatus
{
    Open = 0,
    Closed = 1
}
