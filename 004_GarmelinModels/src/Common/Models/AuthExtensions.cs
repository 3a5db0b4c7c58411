/*
 * Extension methods that turn authorization frequencies (a unit count, interval, unit definition,
 * visits per week and extra PRN hours) into display text, monthly unit counts and costs. The
 * monthly, daily and yearly cost helpers pick the latest approved frequency effective today and
 * multiply its cost per unit by UnitsPerMonth. UnitsPerMonth scales the frequency's interval to a
 * month and converts its unit to the code range's unit. TotalInSpan instead walks the approved
 * frequencies in effective-date order, costs each one up to the next change, and then adds the
 * extra hours of the last one. Frequency lookups pick by effective date, then by SortRank, both
 * descending.
 */
using System.Text;
using System.Text.Json.Serialization;

using Garmelin.Common.Extensions;

namespace Garmelin.Models;

public static class AuthExtensions
{
    /// <summary>
    /// Gets a formatted display for an authorization frequency.
    /// </summary>
    /// <param name="frequency"></param>
    public static string GetFrequencyDisplay(this AuthorizationFrequency frequency)
    {
        // A null frequency yields an empty string instead of throwing.
        if (frequency == null)
        {
            return string.Empty;
        }

        // Status is checked before the change type, so a denied frequency shows "Denied" even when
        // it is also stopped, and Stopped wins over OnHold.
        if (frequency.Status == FrequencyStatus.Denied)
        {
            return "Denied";
        }

        if (frequency.Change == FrequencyChangeType.Stopped)
        {
            return "Stopped";
        }

        if (frequency.Change == FrequencyChangeType.OnHold)
        {
            return "On Hold";
        }

        // For a count of 3 on a Visit interval with VisitsPerWeek 2, this gives "3 {unit name} per
        // {interval name} * 2 Visits per week"; the unit's display name is passed the count.
        var builder = new StringBuilder($"{frequency.InputUnitCount} {frequency.InputUnitDefinition.GetDisplayName(frequency.InputUnitCount)} per {frequency.InputInterval.GetDisplayName()}");
        if (frequency.InputInterval == FrequencyInterval.Visit)
        {
            // "Visit" takes an "s" for every count except exactly one, including zero.
            builder.Append($" * {frequency.VisitsPerWeek} Visit{(frequency.VisitsPerWeek != 1 ? "s" : "")} per week");
        }

        if (frequency.InputUnitCountExtraHoursPerMonth > 0)
        {
            // The PRN part is appended only for a positive number of extra hours.
            builder.Append($" + {frequency.InputUnitCountExtraHoursPerMonth} PRN Hours/Month");
        }

        return builder.ToString();
    }

    /// <summary>
    /// Gets the cost per month of an authorization.
    /// </summary>
    /// <param name="auth"></param>
    /// <returns></returns>
    public static decimal CostPerMonth(this ServiceAuthorization auth) => auth?.LatestApprovedFrequencyAsOfToday() != null ? auth.UnitsPerMonth() * auth.LatestApprovedFrequencyAsOfToday().CostPerUnit : 0M;

    /// <summary>
    /// Gets the cost per day of an authorization.
    /// </summary>
    /// <param name="auth"></param>
    /// <returns></returns>
    public static decimal CostPerDay(this ServiceAuthorization auth) => auth?.LatestApprovedFrequencyAsOfToday() != null ? (auth.UnitsPerMonth() * (auth.LatestApprovedFrequencyAsOfToday().CostPerUnit) / 30.42M) : 0;

    /// <summary>
    /// Gets the cost per year of an authorization.
    /// </summary>
    /// <param name="auth"></param>
    public static decimal CostPerYear(this ServiceAuthorization auth) =>
        auth?.LatestApprovedFrequencyAsOfToday() != null
            ? (auth.LatestApprovedFrequencyAsOfToday().InputInterval == FrequencyInterval.Auth ? auth.CostPerMonth() : (auth.UnitsPerMonth() * (auth.LatestApprovedFrequencyAsOfToday().CostPerUnit * 12)))
            : 0;

    /// <summary>
    /// Gets the number of units per month for the service authorization.
    /// </summary>
    /// <param name="auth"></param>
    public static decimal UnitsPerMonth(this ServiceAuthorization auth)
    {
        // The frequency is chosen as of today, so the result can change from day to day with no
        // change to the data.
        var latest = auth.LatestApprovedFrequencyAsOfToday();
        // Without a code range there is no target unit, so the result is 0 instead of an
        // unconverted count.
        return latest == null || auth.CodeRange == null ? 0 : latest.UnitsPerMonth(auth.CodeRange.UnitDefinition);
    }

    /// <summary>
    /// Gets the number of units per month for an authorization frequency.
    /// </summary>
    /// <param name="frequency"></param>
    /// <param name="unitDefinition"></param>
    /// <returns></returns>
    public static decimal UnitsPerMonth(this AuthorizationFrequency frequency, UnitDefinition unitDefinition)
    {
        if (frequency == null)
        {
            return 0M;
        }

        // Any interval value the switch does not list leaves the result at 0.
        var returnValue = 0M;
        switch (frequency.InputInterval)
        {
            case FrequencyInterval.Day:
                // A month counts as 30.42 days, so 2 units per day gives 60.84.
                returnValue = frequency.InputUnitCount * 30.42M;
                break;
            case FrequencyInterval.Visit:
            case FrequencyInterval.Week:
                // Week and Visit both count 5 per month; Visit then multiplies by visits per week,
                // so 2 units per visit at 3 visits a week gives 2 * 5 * 3 = 30.
                returnValue = frequency.InputUnitCount * 5;
                if (frequency.InputInterval == FrequencyInterval.Visit)
                {
                    returnValue *= frequency.VisitsPerWeek;
                }

                break;
            case FrequencyInterval.TwoWeeks:
                // Two-week periods count 3 per month.
                returnValue = frequency.InputUnitCount * 3;
                break;
            case FrequencyInterval.Month:
                returnValue = frequency.InputUnitCount;
                break;
            case FrequencyInterval.Year:
                // A yearly count is spread evenly over 12 months.
                returnValue = frequency.InputUnitCount / 12;
                break;
            case FrequencyInterval.Auth:
                // Auth is taken as-is, like Month; CostPerYear likewise uses CostPerMonth for Auth
                // instead of multiplying by 12.
                returnValue = frequency.InputUnitCount;
                break;
        }

        // Only three unit pairs are converted and all other pairs pass through unscaled. For
        // example, 2 hours per week with a FifteenMinute target gives 2 * 5 = 10, then 10 * 4 =
        // 40.
        if (frequency.InputUnitDefinition == UnitDefinition.Hour && unitDefinition == UnitDefinition.Minute)
        {
            returnValue *= 60;
        }

        if (frequency.InputUnitDefinition == UnitDefinition.Hour && unitDefinition == UnitDefinition.FifteenMinute)
        {
            returnValue *= 4;
        }

        if (frequency.InputUnitDefinition == UnitDefinition.Day && unitDefinition == UnitDefinition.FifteenMinute)
        {
            returnValue *= 8;
        }

        // Extra hours are added after the conversion, already in the target unit: 5 extra hours
        // adds 300 for Minute, 20 for FifteenMinute or 5 for Hour, and nothing for any other unit.
        if (frequency.InputUnitCountExtraHoursPerMonth > 0)
        {
            if (unitDefinition == UnitDefinition.Minute)
            {
                returnValue += frequency.InputUnitCountExtraHoursPerMonth * 60;
            }

            if (unitDefinition == UnitDefinition.FifteenMinute)
            {
                returnValue += frequency.InputUnitCountExtraHoursPerMonth * 4;
            }

            if (unitDefinition == UnitDefinition.Hour)
            {
                returnValue += frequency.InputUnitCountExtraHoursPerMonth;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Gets the total cost and units of a service in the span.
    /// </summary>
    /// <param name="auth"></param>
    /// <param name="startDate"></param>
    /// <param name="endDate"></param>
    public static AuthSpanModel TotalInSpan(this ServiceAuthorization auth, DateTime startDate, DateTime endDate)
    {
        // No frequencies means zero units and zero cost.
        if (auth == null || auth.Frequency == null || auth.Frequency.Count == 0)
        {
            return new AuthSpanModel(0, 0);
        }

        var returnValue = new AuthSpanModel(0, 0);
        var date = startDate.Date;
        var end = endDate.Date;
        // Starting from a blank instance lets the extra-hours step below run without a null check
        // when no frequency matches.
        AuthorizationFrequency lastFreq = new AuthorizationFrequency();
        // Only approved frequencies that start on or before the span end count, taken in ascending
        // order so date only moves forward.
        foreach (var frequency in auth.Frequency.Where(f => f.Status == FrequencyStatus.Approved && f.EffectiveDate <= end).OrderBy(f => f.EffectiveDate))
        {
            var cost = 0M;
            lastFreq = frequency;
            // The segment starts at the later of the span start and the frequency's effective
            // date.
            if (frequency.EffectiveDate > date)
            {
                date = frequency.EffectiveDate;
            }

            var currentEndDate = end;
            // Stopped and on-hold frequencies add no units, but they still become lastFreq and can
            // move date forward.
            if (frequency.Change != FrequencyChangeType.Stopped && frequency.Change != FrequencyChangeType.OnHold)
            {
                // The next approved frequency of any change type ends this frequency's segment.
                var next = auth.Frequency.Where(f => f.Status == FrequencyStatus.Approved).OrderBy(f => f.EffectiveDate).FirstOrDefault(f => f.EffectiveDate > frequency.EffectiveDate);
                if (next != null)
                {
                    // current is the next approved frequency that is neither stopped nor on hold;
                    // only the monthly check below uses it.
                    var current = auth.Frequency.Where(f => f.Status == FrequencyStatus.Approved && f.Change != FrequencyChangeType.Stopped && f.Change != FrequencyChangeType.OnHold)
                        .OrderBy(f => f.EffectiveDate).FirstOrDefault(f => f.EffectiveDate > frequency.EffectiveDate);
                    // A frequency replaced on or before the span start lies wholly outside the
                    // span; the test uses startDate with its time, not date.
                    if (next.EffectiveDate <= startDate)
                    {
                        continue;
                    }

                    if (next.EffectiveDate <= endDate)
                    {
                        // The segment ends the day before the next frequency takes effect;
                        // otherwise it runs to the span end.
                        currentEndDate = next.EffectiveDate.AddDays(-1);
                    }

                    // When the next active frequency is monthly and starts in the same month as
                    // this segment's end, the segment is cut back to the day before that month's
                    // first day, leaving that month to the monthly frequency; the frequency is
                    // skipped if this leaves nothing.
                    if (current != null && currentEndDate.Month == current.EffectiveDate.Month && currentEndDate.Year == current.EffectiveDate.Year && current.InputInterval == FrequencyInterval.Month)
                    {
                        currentEndDate = currentEndDate.FirstDayOfMonth().AddDays(-1);
                        if (currentEndDate < date) continue;
                    }
                }

                // interval is measured from date, so any earlier frequency's days in the span are
                // not included.
                var interval = currentEndDate - date;

                // Day counts both ends: Jan 1 to Jan 10 is 9 days plus 1, so 2 per day gives 20.
                // TwoWeeks rounds up, so 5 weeks give 3 periods. Year is a fraction of 365 days
                // without the extra day. Auth adds its count once per segment.
                cost = frequency.InputInterval switch
                {
                    FrequencyInterval.Day => frequency.InputUnitCount * ((decimal)interval.TotalDays + 1),
                    FrequencyInterval.Week => frequency.InputUnitCount * date.CountOfWeeksBetween(currentEndDate),
                    FrequencyInterval.Visit => frequency.InputUnitCount * date.CountOfWeeksBetween(currentEndDate) * frequency.VisitsPerWeek,
                    FrequencyInterval.TwoWeeks => frequency.InputUnitCount * Math.Ceiling(date.CountOfWeeksBetween(currentEndDate) / 2M),
                    FrequencyInterval.Month => frequency.InputUnitCount * date.CountOfMonthsBetween(currentEndDate),
                    FrequencyInterval.Year => frequency.InputUnitCount * (decimal)(interval.TotalDays / 365),
                    FrequencyInterval.Auth => frequency.InputUnitCount,
                    _ => 0M,
                };

                // These conversions differ from UnitsPerMonth: Minute to FifteenMinute divides by
                // 15, and Day to FifteenMinute is not converted. A null code range skips all of
                // them.
                if (frequency.InputUnitDefinition == UnitDefinition.Hour && auth.CodeRange?.UnitDefinition == UnitDefinition.Minute)
                {
                    cost *= 60;
                }

                if (frequency.InputUnitDefinition == UnitDefinition.Hour && auth.CodeRange?.UnitDefinition == UnitDefinition.FifteenMinute)
                {
                    cost *= 4;
                }

                if (frequency.InputUnitDefinition == UnitDefinition.Minute && auth.CodeRange?.UnitDefinition == UnitDefinition.FifteenMinute)
                {
                    cost /= 15;
                }

                // The variable named cost holds units; the money amount is those units times
                // CostPerUnit.
                returnValue.Units += cost;
                returnValue.Cost += cost * frequency.CostPerUnit;
            }
        }

        // Extra hours come only from the last approved frequency effective by the span end, and
        // none are added if it is stopped or on hold.
        if (lastFreq.InputUnitCountExtraHoursPerMonth > 0 && lastFreq.Change != FrequencyChangeType.OnHold && lastFreq.Change != FrequencyChangeType.Stopped)
        {
            // A code range unit other than Minute, FifteenMinute or Hour, or a null code range,
            // leaves this at 0.
            var reportable = 0;
            if (auth.CodeRange?.UnitDefinition == UnitDefinition.Minute)
            {
                reportable = lastFreq.InputUnitCountExtraHoursPerMonth * 60;
            }

            if (auth.CodeRange?.UnitDefinition == UnitDefinition.FifteenMinute)
            {
                reportable = lastFreq.InputUnitCountExtraHoursPerMonth * 4;
            }

            if (auth.CodeRange?.UnitDefinition == UnitDefinition.Hour)
                reportable = lastFreq.InputUnitCountExtraHoursPerMonth;

            // The months are counted from date, which is the start of the last segment or
            // startDate, to the span end; 5 extra hours on Minute over 3 months adds 900 units.
            reportable *= date.CountOfMonthsBetween(end);
            returnValue.Units += reportable;
            returnValue.Cost += reportable * lastFreq.CostPerUnit;
        }

        return returnValue;
    }

    /// <summary>
    /// Gets a list of not stopped authorizations.
    /// </summary>
    /// <param name="auths"></param>
    public static IEnumerable<ServiceAuthorization> Open(this IEnumerable<ServiceAuthorization> auths) => auths.Where(auth => auth.StopDate == null || auth.StopDate >= DateTime.Today);

    /// <summary>
    /// Gets the most recent review as of a date.
    /// </summary>
    /// <param name="auth"></param>
    /// <param name="asOf"></param>
    public static AuthorizationFrequency CurrentFrequencyAsOf(this ServiceAuthorization auth, DateTime asOf) => auth.Frequency?.OrderByDescending(d => d.EffectiveDate).ThenByDescending(f => f.SortRank).FirstOrDefault(d => d.EffectiveDate.Date <= asOf);

    /// <summary>
    /// Gets the most recent review as of a date.
    /// </summary>
    /// <param name="auth"></param>
    /// <param name="asOf"></param>
    public static AuthorizationFrequency LatestApprovedFrequencyAsOf(this ServiceAuthorization auth, DateTime asOf) => auth.Frequency?.Where(d => d.Status == FrequencyStatus.Approved).OrderByDescending(d => d.EffectiveDate).ThenByDescending(f => f.SortRank).FirstOrDefault(d => d.EffectiveDate.Date <= asOf);

    /// <summary>
    /// Gets the most recent approved review as of today.
    /// </summary>
    /// <param name="auth"></param>
    public static AuthorizationFrequency LatestApprovedFrequencyAsOfToday(this ServiceAuthorization auth) => auth.LatestApprovedFrequencyAsOf(DateTime.Today);

    /// <summary>
    /// Gets the latest approved review.
    /// </summary>
    /// <param name="auth"></param>
    public static AuthorizationFrequency LatestApprovedFrequency(this ServiceAuthorization auth) => auth?.Frequency?.Where(d => d.Status == FrequencyStatus.Approved).OrderByDescending(d => d.EffectiveDate).ThenByDescending(f => f.SortRank).FirstOrDefault();

    /// <summary>
    /// Gets the provider status with change.
    /// </summary>
    /// <param name="frequency"></param>
    public static string ProviderStatusWithChange(this AuthorizationFrequency frequency) => frequency?.ProviderStatus.GetDisplayName() + (frequency?.ProviderStatus == ProviderAuthStatus.Changed ? " - " + frequency?.Change.GetDisplayName() : "");

    /// <summary>
    /// Represents the cost and units of an authorization within a date span.
    /// </summary>
    public class AuthSpanModel
    {
        /// <summary>
        /// Represents the cost and units of an authorization within a date span.
        /// </summary>
        /// <param name="units"></param>
        /// <param name="cost"></param>
        public AuthSpanModel(decimal units, decimal cost)
        {
            // TotalInSpan starts from zero and adds to both settable properties as it walks the
            // frequencies.
            Units = units;
            Cost = cost;
        }

        /// <summary>
        /// Gets or sets the total cost.
        /// </summary>
        public decimal Cost { get; set; }

        /// <summary>
        /// Gets or sets the total units.
        /// </summary>
        public decimal Units { get; set; }
    }
}
