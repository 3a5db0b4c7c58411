/*
 * Payment kinds numbered 1 to 6; the default value 0 matches no member.
 */
using System.Text.Json.Serialization;

namespace Garmelin.Models;

public enum PaymentType
{
    Projected = 1,
    
    Payment = 2,
    
    Adjustment = 3,
    
    Recoupment = 4,

    Charge = 5,

    WithHoldRefund = 6
}
