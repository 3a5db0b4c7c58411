/*
 * Program status codes with explicit, gapped values (1 to 3, 8 to 14, 68, and 77 to 81). Display
 * names supply labels such as "WA-Y" and "LCM 1", which the identifiers cannot hold.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum ProgramStatus
{
    [Display(Name = "WA-Y")]WAY = 1,
    [Display(Name = "WA-P")]WAP = 2,
    [Display(Name = "WA-I")]WAI = 3,
    [Display(Name = "LCM 1")]LCM1 = 8,
    [Display(Name = "LCM 2")]LCM2 = 9,
    [Display(Name = "LCM 3")]LCM3 = 10,
    [Display(Name = "LCM 4")]LCM4 = 11,
    [Display(Name = "CG Respite")]CGRespite = 12,
    NFT = 13,
    [Display(Name = "WA-Fin-I")]WAFinI = 14,
    /// <summary>
    /// WAD jumps to 68 and LCM5 to 77, so declaration order does not follow a numeric block; a new
    /// member that reuses a taken number would silently alias it.
    /// </summary>
    [Display(Name = "WA-D")]WAD = 68,
    [Display(Name = "LCM 5")]LCM5 = 77,
    [Display(Name = "Transition Navigation")]TN = 78,
    [Display(Name = "Within The Normal Threshold")]WithinTheNormalThreshold = 79,
    [Display(Name = "Unusual Utilization Claims")]UnusualUtilizationClaims = 80,
    [Display(Name = "NIR Level One More Unusual Utilization Claims")]NirLeveOneMoreUnusualUtilizationClaims = 81
}
