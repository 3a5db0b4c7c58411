namespace Garmelin.Models.ViewModels;

// One page of a search: the page's items and the count of all matches.
public class PagedResult<T>
{
    public IEnumerable<T> Data { get; set; } = new List<T>();
    public int TotalCount { get; set; }
    public Aggregation Aggregation { get; set; }
}

public static class PagedResult
{
    public static PagedResult<T> Create<T>(IEnumerable<T> data, int totalCount) => new() { Data = data, TotalCount = totalCount };
}
