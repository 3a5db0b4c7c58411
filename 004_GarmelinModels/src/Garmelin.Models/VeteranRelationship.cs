/*
 * Relationships numbered implicitly from Self = 1 to Other = 4.
 */
namespace Garmelin.Models;

public enum VeteranRelationship
{
    Self = 1,
    Spouse,
    Child,
    Other
}
