/*
 * Import source kinds, numbered implicitly 0 to 2 in declaration order.
 */
namespace Garmelin.Models.ViewModels;

public enum RapsFileImportType
{
    Mediture,
    Capstone,
    RapsSubmission
}
