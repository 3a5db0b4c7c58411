/*
 * Extension methods that build display text from claim data. They produce member names from a
 * ClaimSearchModel and reduce a set of per-service statuses to one approval label.
 */
using System.Collections.Generic;
using System.Linq;
using Garmelin.Common.Extensions;

namespace Garmelin.Models.ViewModels
{
    public static class ClaimModelExtensions
    {
        public static string MemberFullName(this ClaimSearchModel model)
        {
            // The middle initial is inserted only when non-empty, so a missing initial never
            // leaves a double space between first and last name.
            return string.IsNullOrEmpty(model.MemberMiddleInitial)
                ? $"{model.MemberFirstName} {model.MemberLastName}"
                : $"{model.MemberFirstName} {model.MemberMiddleInitial} {model.MemberLastName}";
        }

        public static string FormatFullNameLastFirstId(this ClaimSearchModel model)
        {
            // Produces "Last, First (id)". A null part interpolates as empty text, so a null last
            // name yields ", Ann (X1)".
            return $"{model.MemberLastName}, {model.MemberFirstName} ({model.ExternalMemberId})";
        }

        public static string GetApprovalStatus(this IEnumerable<ClaimServiceStatus> claimServiceStatuses)
        {
            // The order of checks decides the result. Null gives InProcess, all Approved gives
            // Approved, all Denied gives Denied, and a mix of only those two gives Partial.
            // Anything else gives InProcess. An empty sequence passes the first All check and so
            // yields Approved.
            var claimApprovalStatus = claimServiceStatuses == null
                ? ClaimApprovalStatus.InProcess
                : claimServiceStatuses.All(s => s == ClaimServiceStatus.Approved) ? ClaimApprovalStatus.Approved
                : claimServiceStatuses.All(s => s == ClaimServiceStatus.Denied) ? ClaimApprovalStatus.Denied
                : claimServiceStatuses.All(s => s == ClaimServiceStatus.Approved || s == ClaimServiceStatus.Denied)
                    ? ClaimApprovalStatus.Partial
                    : ClaimApprovalStatus.InProcess;

            return claimApprovalStatus.GetDisplayName(false);
        }
    }
}
