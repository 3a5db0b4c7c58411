/*
 * Defines the models for monthly capitated balances and member care plans. A MonthlyBalance is
 * identified by member, service month, benefit plan and payment source, and Lookup finds one by
 * matching all four. PaymentTypeOrder gives each capitated payment type a numeric rank for
 * sorting. A CarePlan nests statements, goals and interventions in observable collections that the
 * constructors create empty, and CarePlanExtensions flattens that tree. The plan's review list
 * drives LastReviewDate and NextReviewDueDate, while CarePlanSnapshot repeats the plan fields with
 * a plain statement list and no reviews.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json.Serialization;

// ReSharper disable once CheckNamespace
namespace Garmelin.Models
{
    public class MonthlyBalance : BaseEntity
    {
        [Required]
        public DateTime ServiceMonth { get; set; }

        [Required]
        public PaymentSourceInfo PaymentSource { get; set; }

        [Required]
        public MemberInfo Member { get; set; }

        [Required]
        public BenefitPlanInfo BenefitPlan { get; set; }

        /// <summary>
        /// Starts as an empty list, so payments can be added to a new balance without a null check.
        /// </summary>
        public List<CapitatedPayment> CapitatedPayments { get; set; }
            = new List<CapitatedPayment>();
    }

    public class CapitatedPayment
    {
        public PaymentType PaymentType { get; set; }

        public decimal Amount { get; set; }

        public string Note { get; set; }

        public DateTime? AccountingDate { get; set; }

        public DateTime? FileDate { get; set; }

        public string TCN { get; set; }

        public bool KickerPayment { get; set; }

        public DateTime? CreatedDate { get; set; }
    }

    public class PaymentSource : BaseEntity
    {
        public string Name { get; set; }

        public string ReceivableGlCodeSegment { get; set; }

        public string RevenueGlCodeSegment { get; set; }
    }

    /// <summary>
    /// Lightweight reference to a payment source that carries only Id and Name; MonthlyBalance
    /// embeds it.
    /// </summary>
    public class PaymentSourceInfo
    {
        public string Id { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Leaves Id and Name null.
        /// </summary>
        public PaymentSourceInfo() { }

        /// <summary>
        /// Copies Id and Name. A null paymentSource throws NullReferenceException because its
        /// members are read directly.
        /// </summary>
        public PaymentSourceInfo(PaymentSource paymentSource)
        {
            Id = paymentSource.Id;
            Name = paymentSource.Name;
        }

        /// <summary>
        /// Lets a PaymentSource be written as (PaymentSourceInfo)source; it delegates to the
        /// copying constructor.
        /// </summary>
        public static explicit operator PaymentSourceInfo(PaymentSource paymentSource)
        {
            return new PaymentSourceInfo(paymentSource);
        }
    }

    public static class MonthlyBalanceExtensions
    {
        /// <summary>
        /// Scans the sequence and returns the first balance matching all four keys, or null when
        /// none matches; with duplicates, only the first in enumeration order comes back.
        /// ServiceMonth uses exact DateTime equality, so a month stored as the first at midnight
        /// will not match the fifteenth or any value with a time of day. Member, BenefitPlan and
        /// PaymentSource must be non-null on every element checked, or the filter throws.
        /// </summary>
        public static MonthlyBalance Lookup(this IEnumerable<MonthlyBalance> monthlyBalances, string memberId,
            DateTime serviceMonth, string benefitPlanId, string paymentSourceId)
        {
            return monthlyBalances
                .Where(b => b.Member.Id == memberId)
                .Where(b => b.ServiceMonth == serviceMonth)
                .Where(b => b.BenefitPlan.Id == benefitPlanId)
                .Where(b => b.PaymentSource.Id == paymentSourceId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Ranks Projected 1, Payment 2, Adjustment 3 and Recoupment 4, so sorting by this puts a
        /// Payment (2) before an Adjustment (3). Any other value, including an undefined integer
        /// cast to PaymentType, throws ArgumentOutOfRangeException.
        /// </summary>
        public static long PaymentTypeOrder(this CapitatedPayment capitatedPayment)
        {
            switch (capitatedPayment.PaymentType)
            {
                case PaymentType.Projected:
                    return 1;
                case PaymentType.Payment:
                    return 2;
                case PaymentType.Adjustment:
                    return 3;
                case PaymentType.Recoupment:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException("PaymentType", capitatedPayment.PaymentType, null);
            }
        }
    }

    public class CarePlan : BaseEntity
    {
        /// <summary>
        /// Creates both collections empty so that Statements and Reviews are non-null on a new
        /// plan; LastReviewDate reads Reviews.Count and would throw on null.
        /// </summary>
        public CarePlan()
        {
            Statements =
                new System.Collections.ObjectModel.ObservableCollection<CarePlanStatement>();

            Reviews = new System.Collections.ObjectModel.ObservableCollection<CarePlanReview>();
        }

        public MemberInfo Member { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<
            CarePlanStatement> Statements { get; set; }

        public System.Collections.ObjectModel.ObservableCollection<
            CarePlanReview> Reviews { get; set; }

        public int? DaysBetweenContact { get; set; }

        public int? DaysBetweenAssessment { get; set; }

        /// <summary>
        /// Interval added to LastReviewDate to produce NextReviewDueDate; null counts as zero days.
        /// </summary>
        public int? DaysBetweenCarePlan { get; set; }

        public string OtherPersonToCommunicateWith { get; set; }

        public string SecondaryCommunicationContact { get; set; }

        public string
            OtherPersonToCommunicateWithMethod { get; set; }

        public string
            SecondaryCommunicationContactMethod { get; set; }

        public int CopiesOfCarePlan { get; set; }

        public int CopiesOfEmergencyPlan { get; set; }

        public string WhoShouldDistributePlans { get; set; }

        public string ChosenPlaceToLive { get; set; }

        public string ChosenBy { get; set; }

        public string CommunicationNote { get; set; }

        public string AdditionalCommunicationNeeds { get; set; }

        public string LifePlanning { get; set; }

        public string ScheduleVisitsWith { get; set; }

        public bool CareTeamResponsibleForMonitoring { get; set; }

        public bool CareTeamResponsibleForResolvingProviderIssues { get; set; }

        public InformalSupportsCommunicationPlan InformalSupportsCommunicationPlan { get; set; }

        /// <summary>
        /// Returns null when there are no reviews, since Max on an empty sequence throws. Otherwise
        /// it returns the latest review Date, whatever the order of the list.
        /// </summary>
        public DateTime? LastReviewDate
        {
            get
            {
                if (Reviews.Count <= 0)
                {
                    return null;
                }
                else
                {
                    return Reviews.Max(r => r.Date);
                }
            }
        }

        /// <summary>
        /// With a last review on day D and DaysBetweenCarePlan of 365, the result is D plus 365
        /// days. With a null interval the due date equals the last review date, and with no reviews
        /// the result is null.
        /// </summary>
        public DateTime? NextReviewDueDate => LastReviewDate?.AddDays(DaysBetweenCarePlan ?? 0);
    }

    public class CarePlanStatement
    {
        /// <summary>
        /// Each new statement gets a fresh Guid and empty Goals and RiskFactors; the public setters
        /// still allow them to be replaced.
        /// </summary>
        public CarePlanStatement()
        {
            Guid = System.Guid.NewGuid();
            Goals = new System.Collections.ObjectModel.
                ObservableCollection<CarePlanGoal>();
            RiskFactors = new System.Collections.ObjectModel.
                ObservableCollection<string>();
        }

        [Required]
        public string Description { get; set; }

        public DateTime? CloseDate { get; set; }

        public System.Collections.ObjectModel.
            ObservableCollection<string> RiskFactors
        {
            get; set;
        }

        public string CustomRiskFactor { get; set; }

        /// <summary>
        /// ValidateComplexType makes validation descend into each goal, so the goals' own Required
        /// fields are checked as part of the statement.
        /// </summary>
        [ValidateComplexType]
        public System.Collections.ObjectModel.
            ObservableCollection<CarePlanGoal> Goals
        {
            get;
            set;
        }

        public int Sequence { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid Guid { get; set; }
    }

    public class CarePlanGoal
    {
        public CarePlanGoal()
        {
            Notes = new List<string>();
            GoalReviews = new System.Collections.ObjectModel.
                ObservableCollection<CarePlanGoalReview>();
            Guid = System.Guid.NewGuid();
            Interventions = new System.Collections.ObjectModel.
                ObservableCollection<CarePlanIntervention>();
        }

        [Required]
        public string Description { get; set; }

        public CarePlanGoalType Type { get; set; }

        /// <summary>
        /// Nullable yet Required, so a goal with no priority chosen fails validation instead of
        /// silently taking the enum's default value.
        /// </summary>
        [Required]
        public CarePlanGoalPriority? Priority { get; set; }

        public CarePlanGoalStateOfChange? StateOfChange { get; set; }

        public DateTime? CloseDate { get; set; }

        public CarePlanGoalCloseReason? CloseReason { get; set; }

        public string Barriers { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Validation descends into each intervention, so an intervention without a Description
        /// fails the goal.
        /// </summary>
        [ValidateComplexType]
        public System.Collections.ObjectModel.
            ObservableCollection<CarePlanIntervention> Interventions
        {
            get; set;
        }

        public System.Collections.ObjectModel.
            ObservableCollection<CarePlanGoalReview>
            GoalReviews
        {
            get;
            set;
        }

        public List<string> Notes { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid Guid { get; set; }

        // case logic ID of goal item
        public int CaseLogicId { get; set; }
    }

    public class CarePlanIntervention
    {
        public CarePlanIntervention()
        {
            Notes = new List<string>();
            Services = new System.Collections.ObjectModel.
                ObservableCollection<string>();
            Guid = System.Guid.NewGuid();
        }

        [Required]
        public string Description { get; set; }

        public DateTime? CloseDate { get; set; }

        public string ResponsibleParty { get; set; }

        public System.Collections.ObjectModel.
            ObservableCollection<string> Services
        {
            get;
            set;
        }

        public List<string> Notes { get; set; }

        public DateTime CreatedDate { get; set; }

        public Guid Guid { get; set; }

        public string PayerSource { get; set; }

        // Is this one of the interventions affected by a close date operation
        [JsonIgnore]
        public bool IsClosing { get; set; }
    }

    public class CarePlanGoalReview
    {
        public CarePlanGoalReviewStatus Status { get; set; }

        public DateTime ReviewDate { get; set; }

        public AppUserInfo Reviewer { get; set; }

        public string Description { get; set; }

        public CarePlanGoalType Type { get; set; }

        /// <summary>
        /// Non-nullable here, whereas CarePlanGoal.Priority is nullable, so a missing priority
        /// becomes the enum's default value.
        /// </summary>
        public CarePlanGoalPriority Priority { get; set; }

        public CarePlanGoalStateOfChange? StateOfChange { get; set; }

        public DateTime? CloseDate { get; set; }

        public CarePlanGoalCloseReason? CloseReason { get; set; }

        public string Barriers { get; set; }

        public string Note { get; set; }
    }

    /// <summary>
    /// Tree node whose Items holds child nodes; Items is not initialized and stays null until
    /// assigned.
    /// </summary>
    public class CarePlanItem
    {
        public CarePlanItemType Type { get; set; }

        public CarePlanStatement Statement { get; set; }

        public string Description { get; set; }

        // case logic ID for goals and interventions
        public int CaseLogicId { get; set; }

        // nested items, like goals and interventions for statements for risk factors for goals
        public List<CarePlanItem> Items { get; set; }
    }

    public class CarePlanReview
    {
        public DateTime Date { get; set; }

        public AppUserInfo Signer { get; set; }

        public AppUserInfo Cosigner { get; set; }

        public DateTime SignedDate { get; set; }

        public DateTime? CosignedDate { get; set; }

        // Internal data
        public string CarePlanSnapshotId { get; set; }
    }

    public class CarePlanExpiringModel
    {
        public MemberInfo Member { get; set; }

        public DateTime? LastReviewDate { get; set; }

        public DateTime? ExpireDate { get; set; }
    }

    public static class CarePlanExtensions
    {
        /// <summary>
        /// Counts the listed risk factors plus one for non-empty custom text, treating a null list
        /// as zero. Two listed factors plus custom text gives 3, while an empty custom string adds
        /// nothing.
        /// </summary>
        public static int RiskFactorCount(this CarePlanStatement carePlanStatement)
        {
            int count = carePlanStatement.RiskFactors?.Count ?? 0;
            if (!string.IsNullOrEmpty(carePlanStatement.CustomRiskFactor))
            {
                count += 1;
            }
            return count;
        }

        /// <summary>
        /// Flattens the goals of all statements in statement order; evaluation is deferred, so the
        /// result reflects the collections at enumeration time.
        /// </summary>
        public static IEnumerable<CarePlanGoal> Goals(this CarePlan carePlan)
        {
            return carePlan.Statements.SelectMany(s => s.Goals);
        }

        public static IEnumerable<CarePlanIntervention> Interventions(this CarePlan carePlan)
        {
            // Flattens one level deeper, from statements to goals to interventions; a null Goals
            // or Interventions collection throws during enumeration.
            return carePlan.Statements.SelectMany(s => s.Goals).SelectMany(g => g.Interventions);
        }
    }

    /// <summary>
    /// Holds the plan fields with Statements as a plain List and no Reviews, so review dates cannot
    /// be derived from it. Statements is not initialized and stays null until set.
    /// </summary>
    public class CarePlanSnapshot : BaseEntity
    {
        public MemberInfo Member { get; set; }

        public List<CarePlanStatement> Statements { get; set; }

        public int? DaysBetweenContact { get; set; }

        public int? DaysBetweenAssessment { get; set; }

        public int? DaysBetweenCarePlan { get; set; }

        public string OtherPersonToCommunicateWith { get; set; }

        public string OtherPersonToCommunicateWithMethod { get; set; }

        public InformalSupportsCommunicationPlan InformalSupportsCommunicationPlan { get; set; }

        public string SecondaryCommunicationContact { get; set; }

        public string SecondaryCommunicationContactMethod { get; set; }

        public int CopiesOfCarePlan { get; set; }

        public int CopiesOfEmergencyPlan { get; set; }

        public string WhoShouldDistributePlans { get; set; }

        public string ChosenPlaceToLive { get; set; }

        public string ChosenBy { get; set; }

        public string CommunicationNote { get; set; }

        public string AdditionalCommunicationNeeds { get; set; }

        public string LifePlanning { get; set; }

        public string ScheduleVisitsWith { get; set; }

        public bool CareTeamResponsibleForMonitoring { get; set; }

        public bool CareTeamResponsibleForResolvingProviderIssues { get; set; }
    }
}
