/*
 * Defines classes whose lowercase names mirror the JSON of a Google Geocoding API response,
 * followed by helpers for records that carry an effective date or a start and end date.
 * SetEffectiveDateStatuses is the core: it marks each item Future, Historical or Current.
 * EffectiveDateCollection, its grouped subclass and the Current extensions all rely on it before
 * they pick items by status. The collection reruns this marking after every Add, Remove or Reset
 * and then raises a Reset notification, so listeners reload the whole list. The start/end-date
 * helpers instead filter on whether a date falls inside each item's range.
 */
using System.Collections;
using System.Collections.Specialized;

namespace Garmelin.Models;

public class GoogleGeoCodeResponse {
    public string status { get; set; }

    public results[] results { get; set; }
}

public class results
{
    public string formatted_address { get; set; }
    public geometry geometry { get; set; }
    public string[] types { get; set; }
    public address_component[] address_components { get; set; }
    public string place_id { get; set; }
}

public class geometry
{
    public string location_type { get; set; }
    public location location { get; set; }
    public bounds bounds { get; set; }
    public viewport viewport { get; set; }
}


public class location
{
    public double lat { get; set; }
    public double lng { get; set; }
}


public class bounds
{
    public location northeast { get; set; }
    public location southwest { get; set; }
}



public class address_component
{
    public string long_name { get; set; }
    public string short_name { get; set; }
    public string[] types { get; set; }
}


/// <summary>
/// Unlike bounds, which reuses location, the viewport corners use the separate northeast and
/// southwest classes, which have the same shape.
/// </summary>
public class viewport
{
    public northeast northeast { get; set; }
    public southwest southwest { get; set; }
}

public class northeast
{
    public double lat { get; set; }
    public double lng { get; set; }
}



public class southwest
{
    public double lat { get; set; }
    public double lng { get; set; }
}


/// <summary>
/// Keeps a list of dated items whose statuses stay up to date. Statuses are stored on the items
/// themselves, so the same item objects held elsewhere see the changes too.
/// </summary>
public class EffectiveDateCollection<T> : ICollection<T>, INotifyCollectionChanged where T : IHasEffectiveDate
{
    /// <summary>
    /// Stays null only while a subclass built through the protected constructor has not yet
    /// assigned it. Count tolerates null, and every other member expects a list.
    /// </summary>
    protected IList<T> items;

    public IList<T> Items => items;

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public int Count => items?.Count ?? 0;

    public bool IsReadOnly => false;

    public IEnumerator<T> GetEnumerator()
    {
        return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return items.GetEnumerator();
    }

    /// <summary>
    /// Lets a subclass set fields it needs before the list is built, because the public constructor
    /// calls the virtual InitializeList straight away.
    /// </summary>
    protected EffectiveDateCollection() { }

    public EffectiveDateCollection(IEnumerable<T> items)
    {
        // A null source gives an empty list. Otherwise, statuses are set and the items are copied
        // into a new List.
        this.items = items == null ? new List<T>() : InitializeList(items);
    }

    protected virtual IList<T> InitializeList(IEnumerable<T> items)
    {
        return items.SetEffectiveDateStatuses().ToList();
    }

    /// <summary>
    /// Returns the item marked Current, or default when the list is empty or every item is dated in
    /// the future.
    /// </summary>
    public T Current()
    {
        return items.GetCurrent();
    }

    public void Add(T item)
    {
        items.Add(item);
        // The returned list is discarded, because the call is made only to re-mark statuses on the
        // items. This lets a newly added later date take over as Current.
        InitializeList(Items);
        CollectionChanged?.Invoke(this,
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public void Clear()
    {
        items.Clear();
        CollectionChanged?.Invoke(this,
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }

    public bool Contains(T item)
    {
        return items.Contains(item);
    }

    public void CopyTo(T[] array, int index)
    {
        foreach (var i in items)
        {
            array.SetValue(i, index);
            index++;
        }
    }

    public bool Remove(T item)
    {
        var returnVal = items.Remove(item);
        // Statuses are recomputed even when nothing was removed, so removing the Current item
        // promotes the next latest item that is not in the future.
        InitializeList(Items);
        CollectionChanged?.Invoke(this,
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        return returnVal;
    }

    public void Reset()
    {
        InitializeList(Items);
        CollectionChanged?.Invoke(this,
            new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
    }
}

/// <summary>
/// Marks statuses separately within each group, so each key gets its own Current item.
/// </summary>
public class GroupedEffectiveDateCollection<T, TKey> : EffectiveDateCollection<T> where T : IHasEffectiveDate
{
    private readonly Func<T, TKey> grouping;

    public GroupedEffectiveDateCollection(IEnumerable<T> items, Func<T, TKey> grouping)
    {
        // The grouping must be assigned before InitializeList runs, because the override uses it.
        // The items must not be null here.
        this.grouping = grouping;
        this.items = InitializeList(items);
    }

    protected override IList<T> InitializeList(IEnumerable<T> items)
    {
        // The results come out group by group, in the order each key first appears, and each group
        // keeps its input order.
        var results = new List<T>();
        foreach (var group in items.GroupBy(grouping))
        {
            results.AddRange(base.InitializeList(group));
        }

        return results;
    }
}

public static class EffectiveDateExtensions
{
    public static T GetCurrent<T>(this IEnumerable<T> items) where T : IHasEffectiveDate
    {
        return items.FirstOrDefault(i => i.EffectiveDateStatus == EffectiveDateStatusType.Current);
    }

    public static T GetCurrent<T>(this IEnumerable<T> items, DateTime asOf) where T : IHasEffectiveDate
    {
        // Ignores stored statuses and returns the latest item dated on or before asOf, or default
        // if there is none.
        return items.Where(i => i.EffectiveDate <= asOf).OrderByDescending(i => i.EffectiveDate).FirstOrDefault();
    }

    public static IEnumerable<T> Current<T>(this IEnumerable<T> enumerable) where T : IHasEffectiveDate
    {
        // Statuses are computed only when some item still has the default status, and then the
        // whole sequence is treated as one group. Otherwise, the stored statuses are used as they
        // are.
        if (enumerable.Any(i => i.EffectiveDateStatus == default))
        {
            enumerable.SetEffectiveDateStatuses();
        }

        return enumerable.Where(u => u.EffectiveDateStatus == EffectiveDateStatusType.Current);
    }

    public static IEnumerable<T> Current<T, TKey>(this IEnumerable<T> enumerable, Func<T, TKey> grouping) where T : IHasEffectiveDate
    {
        // Makes the same check, but sets statuses per group so that each key can have its own
        // Current item.
        if (enumerable.Any(i => i.EffectiveDateStatus == default))
        {
            foreach (var group in enumerable.GroupBy(grouping))
            {
                group.SetEffectiveDateStatuses();
            }
        }

        return enumerable.Where(u => u.EffectiveDateStatus == EffectiveDateStatusType.Current);
    }

    public static IEnumerable<T> Current<T, TKey>(this IEnumerable<T> enumerable, Func<T, TKey> grouping, DateTime asOf) where T : IHasEffectiveDate
    {
        if (enumerable.Any(i => i.EffectiveDateStatus == default))
        {
            foreach (var group in enumerable.GroupBy(grouping))
            {
                group.SetEffectiveDateStatuses();
            }
        }

        // The result ignores statuses: for each group it takes the latest item dated on or before
        // asOf, and drops groups that have none. The status pass above still updates the items as
        // a side effect.
        return enumerable.GroupBy(grouping)
            .SelectMany(g => g.Where(i => i.EffectiveDate <= asOf).OrderByDescending(i => i.EffectiveDate).Take(1));
    }

    /// <summary>
    /// Visits items newest first. Each item is Future if dated after today and Historical
    /// otherwise, and the first non-future item reached becomes Current. For example, dates of
    /// today+5, today-1 and today-10 become Future, Current and Historical. If every item is in the
    /// future, none is Current. On equal dates, the one earlier in input order wins because the
    /// sort is stable. The method returns the original sequence, not the sorted one.
    /// </summary>
    public static IEnumerable<T> SetEffectiveDateStatuses<T>(this IEnumerable<T> items) where T : IHasEffectiveDate
    {
        var gotCurrent = false;
        foreach (var item in items.OrderByDescending(e => e.EffectiveDate))
        {
            item.EffectiveDateStatus = item.EffectiveDate > DateTime.Today
                ? EffectiveDateStatusType.Future
                : EffectiveDateStatusType.Historical;
            if (!gotCurrent && item.EffectiveDateStatus == EffectiveDateStatusType.Historical)
            {
                item.EffectiveDateStatus = EffectiveDateStatusType.Current;
                gotCurrent = true;
            }
        }

        return items;
    }
}

public static class StartEndDateExtensions
{
    public static IEnumerable<T> Current<T>(this IEnumerable<T> items) where T : IHasStartEndDate
    {
        var now = DateTime.Today;
        return items.Current(now);
    }

    public static IEnumerable<T> Current<T>(this IEnumerable<T> items, DateTime asOfDate) where T : IHasStartEndDate
    {
        // Both ends are inclusive, and a missing EndDate means the range is open-ended, so an item
        // ending on the as-of day still counts.
        return items.Where(i => i.StartDate <= asOfDate && (!i.EndDate.HasValue || i.EndDate >= asOfDate));
    }
}

public class RelAuths
{
    public string AuthNumber { get; set; }
    public string ServiceCode { get; set; }
    public object ServiceModifier { get; set; }
    public string ServiceName { get; set; }
    public string CostPerMonth { get; set; }
    public string CostPerUnit { get; set; }
    public string FrequencyDisplay { get; set; }
    public string PaymentGroup { get; set; }
    public string Provider { get; set; }
    public string ProviderGroup { get; set; }
    public string TotalAuthorizedCost { get; set; }
    public string TotalAuthorizedUnits { get; set; }
    public object ServiceCategory { get; set; }
}
