/*
 * Provider kinds; Organization takes the next value, 2, after Individual = 1.
 */
namespace Garmelin.Models;

public enum ProviderType
{
    Individual = 1,
    Organization
}
