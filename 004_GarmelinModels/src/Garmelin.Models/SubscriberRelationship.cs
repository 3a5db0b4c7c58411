/*
 * Subscriber relationships numbered 0 to 7, with Self as the default.
 */
namespace Garmelin.Models;

public enum SubscriberRelationship
{
    Self = 0,
    Sister = 1,
    Brother = 2,
    Mother = 3,
    Father = 4,
    Child = 5,
    Spouse = 6,
    Other = 7,
}
