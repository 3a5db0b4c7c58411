/*
 * LINQ-style extension helpers for providers and their assigned benefit categories and billing
 * providers. They filter by date ranges and by billing provider, and read the current credential
 * status and full name. Date filters default to today when no date is given.
 */
using Garmelin.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Models
{
	public static class ProviderExtensions
	{
		/// <summary>
		/// Returns an empty list when the id is null or empty or when providers is null. Null
		/// providers are skipped, and ids must match exactly.
		/// </summary>
		public static List<Provider> GetByBillingProvider(this IEnumerable<Provider> providers, string billingProviderId)
		{
			if (billingProviderId.IsNullOrEmpty())
			{
				return new List<Provider>();
			}

			if (providers == null)
			{
				return new List<Provider>();
			}

			return providers.Where(p => p != null && p.BillingProviders.Any(b => b.Id == billingProviderId)).ToList();
		}

		/// <summary>Filters a list of benefit categories to those that are current as of the specified date (current = in effective date range)).  If no date is specified, today is used.</summary>
		public static List<AssignedBenefitCategory> Current(this List<AssignedBenefitCategory> assignedBenefitCategories, DateTime? effectiveDate = null)
		{
			effectiveDate ??= DateTime.Today;
			// Both ends are inclusive, and a null EndDate means open-ended. With a start of Jan 1
			// and an end of Jan 31, Jan 31 counts as current but Feb 1 does not.
			return assignedBenefitCategories.Where(abc => abc.StartDate <= effectiveDate && (abc.EndDate == null || (abc.EndDate >= effectiveDate))).ToList();
		}

		public static string CurrentCredentialStatus(this Provider provider)
		{
			// Takes the credential with the latest EffectiveDate. The result is null when the
			// provider or Credentials is null or when there are no credentials.
			return provider?.Credentials?.OrderByDescending(c => c.EffectiveDate).FirstOrDefault()?.Status.GetDisplayName();
		}

		public static string FullName(this Provider provider)
		{
			var fullName = provider.FirstName;
			// Adds the middle name only when it is non-empty, so you get "Ann Lee" and not "Ann
			// Lee".
			if (!string.IsNullOrEmpty(provider.MiddleName)) { fullName += " " + provider.MiddleName; }
			fullName += " " + provider.LastName;
			return fullName;
		}

		public static IEnumerable<AssignedBenefitCategory> Contain(this IEnumerable<AssignedBenefitCategory> categories,
			DateTime startDate, DateTime endDate)
		{
			// Evaluated lazily. A category qualifies only if it covers the whole span, starting on
			// or before startDate and ending on or after endDate or never ending.
			foreach (var category in categories)
			{
				if (category.StartDate <= startDate && (!category.EndDate.HasValue || category.EndDate >= endDate))
				{
					yield return category;
				}
			}
		}

		public static IEnumerable<AssignedBillingProvider> Active(this IEnumerable<AssignedBillingProvider> billingProviders, DateTime? asOf = null)
		{
			asOf ??= DateTime.Today;
			// Works like Current but returns a deferred query without calling ToList, so it runs
			// again on each enumeration.
			return billingProviders.Where(bp => bp.FromDate <= asOf && (bp.ToDate == null || bp.ToDate >= asOf));
		}
	}
}
