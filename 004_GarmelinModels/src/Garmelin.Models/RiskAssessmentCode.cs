/*
 * Three codes with implicit values A = 0, B = 1 and C = 2.
 */
namespace Garmelin.Models;

public enum RiskAssessmentCode
{
    A,
    B,
    C
}
