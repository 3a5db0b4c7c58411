/*
 * Payment source groups 1 to 3; PrivatePay displays as "Private Pay/Share of Cost".
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels;

public enum PaymentSourceCategory
{
    Medicare = 1,
    Medicaid = 2,
    [Display(Name = "Private Pay/Share of Cost")]PrivatePay = 3,
}
