namespace Garmelin.Models.ViewModels;

// View models the library components (jobs L1–L30) use and the first commit does not hold.

/// <summary>A server check's answer (MemberDemoDialog's duplicate-email check).</summary>
public class ServiceResult<T>
{
    public bool Successful { get; set; }
    public string Message { get; set; }
}

/// <summary>A submission batch with its return (CareStatusDialog's submission history).</summary>
public class SubmissionViewModel
{
    public int BatchIdentifier { get; set; }
    public DateTime TransferDate { get; set; }
    public SubmissionStatus Status { get; set; }
    public SubmissionReturn Return { get; set; }

    /// <summary>The return records about one source record.</summary>
    public IEnumerable<SubmissionReturnRecord> GetReturnRecords(string sourceId) =>
        Return?.Records?.Where(r => r.SourceId == sourceId) ?? [];
}

/// <summary>Totals a search computes over all its matches (MonthlyBalanceSummaryGrid's per-source totals).</summary>
public class Aggregation
{
    public List<DecimalAggregate> DecimalAggregates { get; set; } = new();
}

public class DecimalAggregate
{
    public string FieldName { get; set; }
    public decimal Value { get; set; }
}
