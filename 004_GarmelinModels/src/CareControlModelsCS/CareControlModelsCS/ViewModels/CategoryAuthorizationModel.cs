/*
 * Declares an empty model with only a parameterless constructor, and a second model grouping a
 * member, benefit category names, a status, a date range and notes.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class CategoryAuthorizationModel
    {
        public CategoryAuthorizationModel()
        {
        }
    }

    public class CategoryAuthorizationProviderModel
    {
        public MemberInfo Member { get; set; }
        public List<string> BenefitCategoryNames { get; set; }
        public AuthorizationStatus Status { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public string Notes { get; set; }
    }
}
