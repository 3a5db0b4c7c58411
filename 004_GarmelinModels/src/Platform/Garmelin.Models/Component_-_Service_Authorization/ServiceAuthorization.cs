/*
 * An authorization of services for a member under a benefit plan, limited to a code range and
 * provider. Its start and stop dates are not stored; they are derived from the Frequency history
 * of approved, denied and stopped entries. LatestFrequency selects the newest entry, and
 * ServiceAuthorizationInfo builds a display summary from it. The explicit cast creates the same
 * summary.
 */
using Garmelin.Common.Extensions;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Garmelin.Models
{
	public class ServiceAuthorization : BaseEntity, IAuthorization
	{
        [Required(ErrorMessage = "Member is required.")]
        public MemberInfo Member { get; set; }

        [Required(ErrorMessage = "Benefit Plan is required.")]
        public BenefitPlanInfo BenefitPlan { get; set; }

        public CodeRange CodeRange { get; set; }

        public ProviderInfo Provider { get; set; }

		public System.Collections.ObjectModel.ObservableCollection<AuthorizationFrequency> Frequency { get; set; }

        public int? CaseLogicId { get; set; }

        public string AuthorizationNumber { get; set; }

        /// <summary>
        /// Fixed value, matching IsServiceAuthorization returning true and IsCategoryAuthorization
        /// returning false.
        /// </summary>
        public AuthorizationType AuthorizationType => AuthorizationType.ServiceAuthorization;

        public bool IsCategoryAuthorization()
        {
            return false;
		}

        public bool IsServiceAuthorization()
        {
            return true;
        }
        /// <summary>
        /// The setters discard any value, so both properties always reflect Frequency. With no
        /// approved start the range opens at DateTime.MinValue, and with no stop date it runs to
        /// DateTime.MaxValue.
        /// </summary>
        public DateTime FromDate { get => StartDate ?? DateTime.MinValue; set { } }
        public DateTime ToDate { get => StopDate ?? DateTime.MaxValue; set { } }

		public AuthorizationFrequency LatestFrequency
		{
			get
			{
				if (Frequency == null) { return null; }
				// Newest EffectiveDate wins. On the same date, SortRank breaks the tie in the
				// order stopped (2), then approved change (1), then denied (0).
				return Frequency.OrderByDescending(d => d.EffectiveDate).ThenByDescending(f => f.SortRank).FirstOrDefault();
			}
		}

		public DateTime? StartDate
		{
			get
			{
				if (Frequency == null) { return null; }
				// The earliest approved entry's date. Null when there are no approved entries.
				return Frequency.Where(f => f.Status == FrequencyStatus.Approved).OrderBy(d => d.EffectiveDate).FirstOrDefault()?.EffectiveDate;
			}
		}

		public DateTime? StopDate
		{
			get
			{
				if (Frequency == null || Frequency.Count == 0) { return null; }
				// The earliest approved entry whose change is Stopped.
				DateTime? stopDate = Frequency.Where(f => f.Status == FrequencyStatus.Approved).OrderBy(d => d.EffectiveDate).Where(d => d.Change == FrequencyChangeType.Stopped).FirstOrDefault()?.EffectiveDate;
				// A lone denied request has no approved stop, so its own date is used to end it.
				// With two or more entries, no such fallback applies.
				if (stopDate == null && Frequency.Count == 1 && Frequency[0].Status == FrequencyStatus.Denied) { stopDate = Frequency[0].EffectiveDate; }
				return stopDate;
			}
		}

        public ServiceAuthorization()
        {
            // An empty history at construction gives a null StartDate and StopDate until entries
            // are added.
            Frequency = new();
        }
    }

    public class ServiceAuthorizationInfo
	{
		public ServiceAuthorizationInfo() { }

		public ServiceAuthorizationInfo(ServiceAuthorization serviceAuthorization)
		{
			Id = serviceAuthorization.Id;
			this.Member = serviceAuthorization.Member;
			this.Provider = serviceAuthorization.Provider;
			this.CodeDisplay = serviceAuthorization.CodeRange?.Display;
			// LatestFrequency is null when Frequency is empty or null, so the display extension
			// receives null in that case.
			this.FrequencyDisplay = serviceAuthorization.LatestFrequency.GetFrequencyDisplay();
		}

        public string Id { get; set; }
        public MemberInfo Member { get; set; }
        public ProviderInfo Provider { get; set; }
        public string CodeDisplay { get; set; }
        public string FrequencyDisplay { get; set; }

        /// <summary>
        /// An explicit conversion that copies the same fields as the constructor.
        /// </summary>
        public static explicit operator ServiceAuthorizationInfo(ServiceAuthorization service) => new(service);
    }

    public class AuthorizationFrequency
    {
        public DateTime EffectiveDate { get; set; }
        public FrequencyChangeType Change { get; set; }
        public decimal CostPerUnit { get; set; }
        public decimal InputUnitCount { get; set; }
        /// <summary>
        /// This is intended _additional_ hours when previously calculated hours don't comply with a plan's weekly/monthly maximum benefits.
        /// This field is used when validating manual claim, standard frequency correction
        /// </summary>
        public int InputUnitCountExtraHoursPerMonth { get; set; }
        public UnitDefinition InputUnitDefinition { get; set; }
        public FrequencyInterval InputInterval { get; set; }
        public int VisitsPerWeek { get; set; }
        public string Notes { get; set; }
        public FrequencyStatus Status { get; set; }
        public ProviderAuthStatus ProviderStatus { get; set; }
		public DateTime? StatusApprovedDate { get; set; }
		public DateTime? ProviderStatusApprovedDate { get; set; }
        public string ProviderStatusApprovedUser { get; set; }
        public StandardizedRemarkInfo StandardizedRemark { get; set; }
        /// <summary>
        /// Used only as the tie-breaker inside LatestFrequency.
        /// </summary>
        public int SortRank
        {
            get
            {
                // Denied is checked before Stopped, so a denied stop request ranks 0 and not 2.
                if (Status == FrequencyStatus.Denied) { return 0; }
                if (Change == FrequencyChangeType.Stopped) { return 2; }
                return 1;
            }
        }

        public AuthorizationFrequency()
		{
			// A new entry counts as approved unless its status is changed, so it affects StartDate
			// and StopDate at once.
			Status = FrequencyStatus.Approved;
            StandardizedRemark = new StandardizedRemarkInfo();
        }
	}
}
