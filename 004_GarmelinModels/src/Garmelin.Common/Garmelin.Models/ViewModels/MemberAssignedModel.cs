/*
 * Holds a member's ids, last-first name, plan text and care team text as plain strings, with no
 * logic.
 */
namespace Garmelin.Models.ViewModels
{
    public class MemberAssignedModel
    {
        public string Id { get; set; }
        public string ExternalMemberId { get; set; }

        public string FullNameLastFirst { get; set; }

        public string Plans { get; set; }

        public string CareTeam { get; set; }


    }
}
