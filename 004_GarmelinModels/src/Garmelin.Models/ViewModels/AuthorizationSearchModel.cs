/*
 * Search-result row for one authorization: its id and short id, member and billing provider names,
 * date range, status, benefit category names and authorization number. The second constructor
 * copies these from an Authorization and reads Member.FullName and BillingProvider.Name directly,
 * so both must be non-null. The empty constructor leaves every field at its default.
 */
using System;
using System.Collections.Generic;

namespace Garmelin.Models.ViewModels
{
    public class AuthorizationSearchModel
    {
        public AuthorizationSearchModel() {}

        public AuthorizationSearchModel(Authorization authorization)
        {
            Id = authorization.Id;
            IdShort = authorization.IdShort;
            MemberFullName = authorization.Member.FullName;
            BillingProviderName = authorization.BillingProvider.Name;
            FromDate = authorization.FromDate;
            ToDate = authorization.ToDate;
            Status = authorization.Status;
            BenefitCategoryNames = authorization.BenefitCategoryNames;
            AuthorizationNumber = authorization.AuthorizationNumber;
        }
        public string Id { get; set; }
        public string IdShort { get; set; }
        public string MemberFullName { get; set; }
        public string BillingProviderName { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
        public AuthorizationStatus Status { get; set; }
        public IEnumerable<string> BenefitCategoryNames { get; set; }
        public string AuthorizationNumber { get; set; }
    }
}
