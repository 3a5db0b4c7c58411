// Stand-in for Telerik UI for Blazor (not served by NuGet): the data-source request the grid and the combo box
// hand to their OnRead handlers, with its sort, filter and group descriptors.
namespace Telerik.DataSource
{
    public enum ListSortDirection { Ascending, Descending }

    public interface IFilterDescriptor { }

    public class FilterDescriptor : IFilterDescriptor
    {
        public string Member { get; set; }
        public object Value { get; set; }
    }

    // The grid's search box sends one of these: the search text against each string column, joined by Or.
    public class CompositeFilterDescriptor : IFilterDescriptor
    {
        public IList<IFilterDescriptor> FilterDescriptors { get; } = new List<IFilterDescriptor>();
    }

    public class SortDescriptor
    {
        public SortDescriptor() { }
        public SortDescriptor(string member, ListSortDirection sortDirection) { Member = member; SortDirection = sortDirection; }
        public string Member { get; set; }
        public ListSortDirection SortDirection { get; set; }
    }

    public class GroupDescriptor
    {
        public string Member { get; set; }
        public Type MemberType { get; set; }
    }

    public class DataSourceRequest
    {
        public int Page { get; set; }
        public int PageSize { get; set; }
        public IList<SortDescriptor> Sorts { get; set; } = new List<SortDescriptor>();
        public IList<IFilterDescriptor> Filters { get; set; } = new List<IFilterDescriptor>();
    }
}

namespace Telerik.DataSource.Extensions
{
    using System.Collections;
    using Telerik.Blazor.Components;

    /// <summary>
    /// Telerik's result also carries Total, the count before paging; this stub returns only the
    /// page.
    /// </summary>
    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }
    }

    // Applies a read request's filters, sorts and page to a list already in memory.
    public static class QueryableExtensions
    {
        /// <summary>
        /// Each filter here is a case-insensitive contains and each composite an Or, with no
        /// operators as in Telerik.
        /// </summary>
        public static DataSourceResult ToDataSourceResult<T>(this IEnumerable<T> items, DataSourceRequest request)
        {
            var all = GridData.Sort(items.Where(i => request.Filters.All(f => GridData.Matches(i, f))),
                request.Sorts.Select(s => (s.Member, s.SortDirection == ListSortDirection.Descending))).ToList();
            var page = request.PageSize > 0 ? all.Skip((Math.Max(request.Page, 1) - 1) * request.PageSize).Take(request.PageSize).ToList() : all;
            return new DataSourceResult { Data = page };
        }
    }
}
