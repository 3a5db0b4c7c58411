/*
 * Holds a single nested enum, MmrAdjustmentCode, inside a static class with no other members, so
 * code refers to it as MonthlyMembershipDetailExtensions.MmrAdjustmentCode; each member's Display
 * name gives a spaced label in place of the underscored identifier.
 */
using System.ComponentModel.DataAnnotations;
using Garmelin.Master.Models;

namespace Garmelin.Models;

public static class MonthlyMembershipDetailExtensions
{
    /// <summary>
    /// Values are explicit and not contiguous: 1 through 6, then 25, 31 and 37. Casting any other
    /// number, such as 7, gives an unnamed value rather than an error.
    /// </summary>
    public enum MmrAdjustmentCode
    {
        [Display(Name = "Notification of Death of Beneficiary")]
        Notification_of_Death_of_Beneficiary = 1,
        [Display(Name = "Retroactive Enrollment")]
        Retroactive_Enrollment = 2,
        [Display(Name = "Retroactive Disenrollment")]
        Retroactive_Disenrollment = 3,
        [Display(Name = "Correction to Enrollment Date")]
        Correction_to_EnrollmentDate = 4,
        [Display(Name = "Correction to Disenrollment Date")]
        Correction_to_DisenrollmentDate = 5,
        [Display(Name = "Correction to Part A Entitlement")]
        Correction_to_Part_A_Entitlement = 6,
        [Display(Name = "Part C Risk Adj Factor Change or Recon")]
        Part_C_Risk_Adj_Factor_Change_Or_Recon = 25,
        [Display(Name = "Retroactive Change to Part D Low Income Premium Subsidy Change")]
        Retroactive_Change_to_Part_D_Low_Income_Premium_Subsidy_Change = 31,
        [Display(Name = "Part D Risk Adjustment Factor Change")]
        Part_D_Risk_Adjustment_Factor_Change = 37,

    }

}
