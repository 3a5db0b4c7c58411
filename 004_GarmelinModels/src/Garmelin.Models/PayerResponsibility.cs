/*
 * Payer responsibility codes whose underlying int values are character codes, so casting a member
 * to char gives back its letter.
 */
namespace Garmelin.Models;

public enum PayerResponsibility
{
    /// <summary>
    /// PayerResponsibilityFour through Eleven run 'A' through 'H'; for example,
    /// (char)PayerResponsibility.Primary is 'P', whose int value is 80.
    /// </summary>
    PayerResponsibilityFour = 'A',
    PayerResponsibilityFive = 'B',
    PayerResponsibilitySix = 'C',
    PayerResponsibilitySeven = 'D',
    PayerResponsibilityEight = 'E',
    PayerResponsibilityNine = 'F',
    PayerResponsibilityTen = 'G',
    PayerResponsibilityEleven = 'H',
    Unconfirmed = 'N',
    NoncapitatedAgreement = 'O',
    Primary = 'P',
    Secondary = 'S',
    Tertiary = 'T',
    Unknown = 'U'
}
