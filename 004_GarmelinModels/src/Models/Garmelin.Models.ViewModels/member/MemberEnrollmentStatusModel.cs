/*
 * Carries a member's optional enrollment effective date and the RpcRequired flag.
 */
namespace Garmelin.Models.ViewModels
{
    public class MemberEnrollmentStatusModel
    {
        public DateTime? EffectiveDate { get; set; }
        public bool RpcRequired { get; set; }
    }
}
