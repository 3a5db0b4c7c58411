/*
 * Lists benefit category names alongside two lists of categories that are already in use: by
 * claims, with their claim ids, or by an authorization, with its id and date range.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class AvailableBenefitCategories
    {
        public List<string> BenefitCategoryNames { get; set; }
        public List<ClaimUtilizedBenefitCategory> ClaimUtilizedBenefitCategories { get; set; }
        public List<AuthLockedBenefitCategory> AuthLockedBenefitCategories { get; set; }
    }

    public class ClaimUtilizedBenefitCategory
    {
        public string BenefitCategoryName { get; set; }
        public List<string> ClaimIds { get; set; }
    }

    /// <summary>
    /// One entry ties a category name to a single authorization and the FromDate to ToDate span it
    /// covers.
    /// </summary>
    public class AuthLockedBenefitCategory
    {
        public string BenefitCategoryName { get; set; }
        public string AuthorizationId { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
