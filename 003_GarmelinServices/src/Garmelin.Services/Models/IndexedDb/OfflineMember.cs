/*
 * Pairs a Member with an int Id; the constructor sets only the member, so Id starts at zero.
 */
using Garmelin.Models;

namespace Garmelin.Services.Models.IndexedDb
{
    public class OfflineMember
    {
        public int Id { get; set; }
        public Member Member { get; set; }
        public OfflineMember(Member member)
        {
            Member = member;
        }
    }
}
