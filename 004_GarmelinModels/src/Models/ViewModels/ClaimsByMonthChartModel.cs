/*
 * Chart point with a claim count and plan-paid sum for one month and claim type.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class ClaimsByMonthChartModel
    {
        public int Count { get; set; }
        public decimal PlanPaid { get; set; }
        public DateTime Month { get; set; }
        /// <summary>
        /// Abbreviated month and two-digit year in the current culture, such as "Mar 24".
        /// </summary>
        public string MonthName => Month.ToString("MMM yy");
        public string ClaimType { get; set; }
    }
}
