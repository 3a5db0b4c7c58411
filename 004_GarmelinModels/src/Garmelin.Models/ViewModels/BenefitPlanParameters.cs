/*
 * Holds the filters and ordering for a benefit plan lookup by member, billing provider and
 * enrollment dates.
 */
using System;
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels;

public class BenefitPlanParameters: IOrderedQueryParameters
{
    public string MemberId { get; set; }
    public string BillingProviderId { get; set; }
    public DateTime? FromDateEnrollment { get; set; }
    public DateTime? ToDateEnrollment { get; set; }
    public string OrderBy { get; set; }

    /// <summary>
    /// Enrollment dates use default DateTime formatting, time included, rather than the short date
    /// strings used elsewhere.
    /// </summary>
    public override string ToString() =>
        $"MemberId={MemberId}&" +
        $"BillingProviderId={BillingProviderId}&" +
        $"FromDateEnrollment={FromDateEnrollment}&"+
        $"ToDateEnrollment={ToDateEnrollment}&"+
        $"OrderBy={OrderBy}";
}
