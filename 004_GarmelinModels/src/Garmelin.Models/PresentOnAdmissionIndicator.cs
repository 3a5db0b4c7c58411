/*
 * Indicators stored as character codes; casting to char gives 'Y', 'N', 'W', '1' or 'U'.
 * Unreported is the digit '1', int value 49, not the number 1.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum PresentOnAdmissionIndicator
{
    Yes = 'Y',
    No = 'N',
    [Display(Name = "Clinically Undetermined")]
    ClinicallyUndetermined = 'W',
    Unreported = '1',
    [Display(Name = "Documentation Insufficient")]
    DocumentInsufficient = 'U'
}
