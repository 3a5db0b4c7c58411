using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace Garmelin.Components;

/// <summary>
/// Helper methods to handle Telerik Grids.
/// </summary>
public static class TelerikHelpers
{
    /// <summary>
    /// Sorts the Telerik Grid by the specified field.
    /// </summary>
    /// <param name="args"></param>
    /// <param name="sortDescriptor"></param>
    /// <typeparam name="T"></typeparam>
    public static void SetInitialGridSort<T>(GridStateEventArgs<T> args, SortDescriptor sortDescriptor)
    {
        // initial sorting
        args.GridState = new GridState<T>
        {
            SortDescriptors = new List<SortDescriptor> { sortDescriptor }
        };
    }

    /// <summary>
    /// Builds "Member,direction"; for example, Name descending gives "Name,desc".
    /// </summary>
    public static string? ToApiSort(this SortDescriptor sortDescriptor)
    {
        // Calling the extension on null returns null rather than throwing.
        if (sortDescriptor == null)
        {
            return null;
        }
        // Any direction other than Ascending becomes desc.
        return $"{sortDescriptor.Member},{(sortDescriptor.SortDirection == ListSortDirection.Ascending ? "asc" : "desc")}";
    }
}
