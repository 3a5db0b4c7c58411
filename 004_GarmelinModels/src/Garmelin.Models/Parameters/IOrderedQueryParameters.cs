/*
 * Contract for query parameter objects that carry a settable OrderBy string.
 */
namespace Garmelin.Models.Parameters;

public interface IOrderedQueryParameters
{
    string OrderBy { get; set; }
}
