/*
 * Diagnosis origin with implicit values Claim = 0 and File = 1.
 */
namespace Garmelin.Models;

public enum RapsDiagnosisSource
{
    Claim,
    File
}
