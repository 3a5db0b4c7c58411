/*
 * Carries a member snapshot of IDs, names and a formatted full name for embedding in other
 * records, such as enrollments, care statuses and medication lists. The snapshot is built from a
 * full Member or from a search model through explicit casts. MemberInfoComparer treats two
 * snapshots as equal when their Id strings match, whatever their names.
 */
using static Garmelin.Models.Extensions;
using Garmelin.Models.ViewModels;
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class MemberInfo
    {
        public string Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string PreferredName { get; set; }
        public string IdShort { get; set; }
        public string ExternalMemberId { get; set; }
        public string FullName { get; set; }

        public MemberInfo() { }
        /// <summary>
        /// FullName is worked out once here by FormatFullName. Later name changes on the Member do
        /// not reach this snapshot until it is rebuilt.
        /// </summary>
        public MemberInfo(Member member)
        {
            Id = member.Id;
            FirstName = member.FirstName;
            LastName = member.LastName;
            MiddleName = member.MiddleName;
            PreferredName = member.PreferredName;
            ExternalMemberId = member.ExternalMemberId;
            IdShort = member.IdShort;
            FullName = member.FormatFullName();
        }

        public static explicit operator MemberInfo(Member member)
        {
            return new MemberInfo(member);
        }

        /// <summary>
        /// Takes FullName as the search model already holds it instead of formatting it again, so
        /// it follows that model's formatting.
        /// </summary>
        public static explicit operator MemberInfo(MemberSearchModel model)
        {
            return new MemberInfo
            { 
                Id = model.Id,
                ExternalMemberId = model.ExternalMemberId,
                FirstName = model.FirstName,
                LastName = model.LastName,
                PreferredName = model.PreferredName,
                MiddleName = model.MiddleName,
                FullName = model.FullName,
                IdShort = model.IdShort,
            };
        }
    }

    public class MemberInfoComparer : IEqualityComparer<MemberInfo>
    {
        /// <summary>
        /// Equality uses only Id, so two snapshots with different names but the same Id count as
        /// one. Both arguments must be non-null, and GetHashCode also needs a non-null Id.
        /// </summary>
        public bool Equals(MemberInfo x, MemberInfo y) => x.Id == y.Id;

        public int GetHashCode(MemberInfo obj) => obj.Id.GetHashCode();
    }
}
