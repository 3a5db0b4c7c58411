/*
 * Secondary close reasons numbered 50 to 57, each with a spaced Display label; the default value 0
 * matches no member.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models;

public enum SecondaryCloseReason
{
    /// <summary>
    /// Labels can be edited without changing values, because only the numbers 50 to 57 identify
    /// members when an int is cast to this enum.
    /// </summary>
    [Display(Name = "Acute Care Hosptal to LTC Rehab")]AcuteCareHospitaltoLTCrehab = 50,
    [Display(Name = "Deterioration In Cognitive Function")]DeteriorationInCognitiveFunction = 51,
    [Display(Name = "Deterioration In Health")]DeteriorationInHealth = 52,
    [Display(Name = "Deterioration In Mental Health")]DeteriorationInMentalHealth = 53,
    [Display(Name = "Loss Of Housing")]LossOfHousing = 54,
    [Display(Name = "Loss Of Personal Caregiver")]LossOfPersonalCaregiver = 55,
    [Display(Name = "By Request Of Participant Or Guardian")]ByRequestOfParticipantOrGuardian = 56,
    [Display(Name = "Lack Of Sufficient Community Resource")]LackOfSufficientCommunityResources = 57
}
