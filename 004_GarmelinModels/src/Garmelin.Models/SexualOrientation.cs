using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

/// <summary>
/// CHSCAEDxxxx
/// Sexual orientation of the individual
/// </summary>
public enum SexualOrientation
{
    /// <summary>
    /// CHSCAEDxxxxT01	
    /// Straight/Heterosexual, This individual is sexually attracted to people of the opposite gender
    /// </summary>
    [Display(Name = "Straight/Heterosexual")] Straight = 1,

    /// <summary>
    /// CHSCAEDxxxxT02	
    /// Gay, The individual is sexually attracted to people of the same sex as themselves, especially as a man
    /// </summary>
    Gay = 2,

    /// <summary>
    /// CHSCAEDxxxxT03	
    /// Lesbian, The individual is sexually attracted to women if the individual is also a woman
    /// </summary>
    Lesbian = 3,

    /// <summary>
    /// CHSCAEDxxxxT04	
    /// Bisexual, An individual sexually attracted to people regardless of their gender
    /// </summary>
    Bisexual = 4,

    /// <summary>
    /// CHSCAEDxxxxT05	
    /// Other, Sexual Orientation is not simply straight, gay, lesbian, or bisexual,
    /// or for some other reason the above options listed are not applicable.
    /// </summary>
    Other = 5,

    /// <summary>
    /// CHSCAEDxxxxT06	
    /// Prefer not to say
    /// </summary>
    [Display(Name = "Prefer Not To Say")] PreferNotToSay = 6,
}
