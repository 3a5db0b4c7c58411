/*
 * Flattens a Member into display strings for search results through an explicit conversion
 * operator. The operator reads names, ids and birth date directly, and gets formatted plan, care
 * team, care status, center and SSN text from Member extension methods. A null member converts to
 * null rather than throwing. PreferredName and Relationship are not set by the operator and stay
 * at their defaults.
 */
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;
using System;

namespace Garmelin.Models.ViewModels
{
    public class MemberSearchModel
    {
        public string Id { get; set; }
        public string IdShort { get; set; }

        public string ExternalMemberId { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string PreferredName { get; set; }

        public string FullNameLastFirst { get; set; }

        public string MedicaidId { get; set; }

        public string MedicareId { get; set; }

        public DateTime? BirthDate { get; set; }
 
        public string MemberGroup { get; set; }

        public string FullName { get; set; }

        public string SsnLastFour { get; set; }

        public SubscriberRelationship? Relationship { get; set; }

        public string Plans { get; set; }

        public string CareTeam { get; set; }

        public string CareStatusSubmission { get; set; }

        public string Center { get; set; }

        /// <summary>
        /// Because the operator is explicit, callers need a cast such as (MemberSearchModel)member.
        /// </summary>
        public static explicit operator MemberSearchModel(Member member)
        {

            // Medicare is reached through a null-conditional, so a member without a Medicare
            // record gets a null MedicareId. MemberGroup is dereferenced directly, so it must be
            // loaded before the conversion.
            return member == null
                ? null
                : new MemberSearchModel
                {
                    FullName = member.FormatFullName(),
                    FullNameLastFirst = member.FormatFullNameLastFirst(),
                    FirstName = member.FirstName,
                    LastName = member.LastName,
                    MiddleName = member.MiddleName,
                    ExternalMemberId = member.ExternalMemberId,
                    SsnLastFour = member.FormatSsn(true),
                    MedicaidId = member.MedicaidId,
                    MedicareId = member.Medicare?.MedicareId.FormatAsMbi(),
                    BirthDate = member.BirthDate,
                    Plans = member.NotClosedPlansWithStatus(),
                    CareTeam = member.CurrentCareTeamDisplay(),
                    CareStatusSubmission = member.CurrentCareStatusSubmissionDisplay(),
                    MemberGroup = member.MemberGroup.Name,
                    Id = member.Id,
                    IdShort = member.IdShort,
                    Center = member.CurrentCenterName()
                };
        }

    }
}
