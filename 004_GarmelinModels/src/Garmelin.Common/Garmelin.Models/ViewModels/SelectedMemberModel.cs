/*
 * Records a member picked by a user, with name, ids and the local time it was added. Equality
 * compares only Id.
 */
using Garmelin.Common.Extensions;
using Garmelin.Master.Models;
using System;

namespace Garmelin.Models.ViewModels
{
    public class SelectedMemberModel : IEquatable<SelectedMemberModel>
    {
        /// <summary>
        /// Set from DateTime.Now in local time when the object is created, including through either
        /// constructor.
        /// </summary>
        public DateTime DateAdded { get; set; } = DateTime.Now;

        public SelectedMemberModel() { }

        public SelectedMemberModel(Member member)
        {
            // A null member leaves every property null except DateAdded.
            if(member != null)
            {
                LastName = member.LastName;
                FullName = member.FormatFullName();
                Id = member.Id;
                ExternalMemberId = member.ExternalMemberId;
            }
        }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public string Id { get; set; }

        public string ExternalMemberId { get; set; }

       /// <summary>
       /// Only the typed overload compares Id, so two entries for one member added at different
       /// times are equal. Equals(object) and GetHashCode keep their inherited behavior.
       /// </summary>
       public bool Equals(SelectedMemberModel other) => other is not null && Id == other.Id;
    }
}
