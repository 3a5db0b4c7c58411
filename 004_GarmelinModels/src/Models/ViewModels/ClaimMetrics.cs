using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    /// <summary>
    /// Dashboard KPI figures measured against a Log Date and a selected Timeframe, as the summaries
    /// describe. Counts are ints. Money is decimal. The average age is a double, so it can hold
    /// fractional days. ClaimsPerMemberPerMonth is a float ratio. The two top lists can be empty
    /// when nothing was paid in the window.
    /// </summary>
    public class ClaimMetrics
    {
        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Total number of unpaid claims. Unpaid claims are claims in the Approved, On Hold, Pended, or Submitted status.
        /// </summary>
        public int UnpaidClaimsCount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Total billed amount of all unpaid claims
        /// </summary>
        public decimal UnpaidClaimsBilledAmount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// The average number of days since the unpaid claims were entered
        /// </summary>
        public double AverageAgeOfUnpaidClaim { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Number of claims that have arrived at least 30 days before the Log Date, and are in the Pended, Submitted, or On Hold statuses.
        /// </summary>
        public int UnpaidClaimsOverDueCount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Number of claims arrived between the Log Date minus the selected Timeframe and the Log Date
        /// </summary>
        public int EnteredClaimsCount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Number of claims in the On Hold status as of the Log Date
        /// </summary>
        public int OnHoldClaimsCount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Number of claims with status changes between the Log Date minus 1, and the Log Date, where status changed from Submitted to any status except On Hold
        /// </summary>
        public int ProcessedClaimsCount { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Number of claims in the Pended status that have arrived at least 30 days before the Log Date
        /// </summary>
        public int PendedClaimsCount { get; set; }
        
        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Members with the highest amount of total claims paid. Only enrolled members who have had claims paid between the Log Date minus the Timeframe and the Log Date are counted.
        /// The Number of Members selector in the general settings screen controls the number of members displayed.
        /// </summary>
        public List<MemberPayment> HighestMemberPayments { get; set; }

        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Providers with the highest amount of claim payments paid between the Log Date minus the Timeframe and the Log Date
        /// </summary>
        public List<ProviderPaymentMetric> HighestProviderPayments { get; set; }
        
        /// <summary>
        /// MS_OVERVIEW_KPIS_DASHBOARD_TEXT version 2.75
        /// Total number of claims paid in the last Timeframe selected from and Member Payment Threshold. Measured as the total paid claims / Member Payment Threshold / Timeframe.
        /// The Timeframe is reflected by the Log Date minus the Timeframe and the Log Date.
        /// </summary>
        public float ClaimsPerMemberPerMonth { get; set; }
    }
}
