/*
 * Small parts of a plan setup: named choices, payment contracts holding prioritized, dated fee
 * schedules, modifier groups, and payment groups with dated capitated rates.
 */
namespace Garmelin.Models;

public class EnrollmentStatusChoice
{
    public string Name { get; set; }
}

public class IntakeSource
{
    public string Name { get; set; }
}

public class PaymentContract
{
    public bool Default { get; set; }
    /// <summary>
    /// The lists start empty rather than null, so callers can add to them straight away.
    /// </summary>
    public List<AssignedFeeSchedule> AssignedFeeSchedules { get; set; } = new();
}

public class AssignedFeeSchedule : IHasStartEndDate
{
    public string FeeScheduleId { get; set; }
    public int Priority { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// EndDate may be null while StartDate always holds a value.
    /// </summary>
    public DateTime? EndDate { get; set; }
}

public class ModifierGroup
{
    public string Code { get; set; }
    public List<string> Modifiers { get; set; } = new();
}

public class PaymentGroup
{
    public string Name { get; set; }
    public string GlCode { get; set; }
    public List<CapitatedPaymentRate> CapitatedPaymentRates { get; set; } = new();
}

public class CapitatedPaymentRate
{
    public DateTime EffectiveDate { get; set; }
    public decimal? Amount { get; set; }
}

/// <summary>
/// These two classes declare no members.
/// </summary>
public class BillTypeGroup { }

public class Modifier { }
