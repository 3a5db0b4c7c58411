/*
 * Invoice review states, with Submitted as the default value 0.
 */
namespace Garmelin.Models;

public enum ProviderInvoiceStatus
{
    Submitted = 0,
    Accepted = 1,
    Rejected = 2,
}
