/*
 * Relationship values numbered implicitly from Self = 0 to Other = 3.
 */
namespace Garmelin.Models;

public enum RelationshipToInsured
{
    Self,
    Spouse,
    Child,
    Other
}
