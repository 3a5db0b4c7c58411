/*
 * Two error kinds: Exclude = 0 and Prevalidation, which is implicitly 1.
 */
namespace Garmelin.Models.ViewModels;

public enum EncounterSubmissionValidationErrorType
{
    Exclude = 0,
    Prevalidation
}
