/*
 * Paging contract with a settable Take, a get-only Skip and a redeclared ToString.
 */
namespace Garmelin.Models.Parameters;

public interface IPagedQueryParameters
{
    int Take { get; set; }
    int Skip { get; }

    string ToString();
}
