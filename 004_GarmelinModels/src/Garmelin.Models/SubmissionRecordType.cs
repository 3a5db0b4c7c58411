/*
 * Record types numbered 1 to 8. For seven members, Display supplies both a label and a one-letter
 * ShortName code, for example Close has "Z".
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum SubmissionRecordType
{
    [Display(Name = "Open", ShortName = "O")]Open = 1,
    [Display(Name = "Closed", ShortName = "Z")]Close = 2,
    [Display(Name = "Program", ShortName = "P")]Program = 3,
    [Display(Name = "Care Setting", ShortName = "C")]CareSetting = 4,
    [Display(Name = "SW Assessment", ShortName = "A")]SwAssessment = 5,
    [Display(Name = "RN Assessment", ShortName = "R")] RnAssessment = 6,
    [Display(Name = "Medication", ShortName = "M")]Medication = 7,
    /// <summary>
    /// Enrollment has no Display attribute, so it has no label or ShortName letter.
    /// </summary>
    Enrollment = 8
}
