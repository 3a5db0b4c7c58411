/*
 * Unspecified aliases None at 0, so a default value equals both names.
 */
namespace Garmelin.Models;

public enum PhoneType
{
    None = 0,
    Unspecified = None,
    Home = 1,
    Mobile = 2,
    Work = 3,
    Fax = 4,
    TDD = 5,
}
