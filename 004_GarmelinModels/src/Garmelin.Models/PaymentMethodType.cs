/*
 * Payment calculation methods with values 1, 2 and 5, leaving 3 and 4 unnamed; Display labels
 * cover the two multiword members.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Garmelin.Models;

public enum PaymentMethodType
{
    Flat = 1,
    [Display(Name = "Percent Billed")]
    PercentBilled = 2,
    [Display(Name = "Reimbursed per Interval")]
    ReimbursedPerInterval = 5,
}
