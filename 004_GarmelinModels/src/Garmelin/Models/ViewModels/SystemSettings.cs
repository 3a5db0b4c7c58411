/*
 * Bundles configuration and lookup lists into one settings object. Every list property starts
 * empty rather than null, EnrollmentStatusList is derived from the benefit plans, and IsPace
 * checks the plans for an open PACE entry.
 */
using static Garmelin.Models.Member;

namespace Garmelin.Models.ViewModels
{
    public class SystemSettings
    {
        public Configuration Configuration { get; set; }
        public List<BenefitPlan> BenefitPlanList { get; set; } = new(0);
        public List<string> LanguageList { get; set; } = new(0);
        public List<DocType> DocTypeList { get; set; } = new(0);

        public List<NoteType> NoteTypeList { get; set; } = new(0);
        public List<EopMessageCode> EopMessageCodes { get; set; } = new(0);
        public List<MemberGroup> MemberGroupList { get; set; } = new(0);
        public List<ServiceLevel> ServiceLevelList { get; set; } = new(0);
        public List<TaskType> TaskTypeList { get; set; } = new(0);
        public List<FormType> FormTypeList { get; set; } = new(0);
        public List<string> CountyList { get; set; } = new(0);
        public List<string> ContactRoleList { get; set; } = new(0);
        public List<string> AppUserGroupList { get; set; } = new(0);
        public List<AppUser> AppUserList { get; set; } = new(0);
        public List<UserRole> UserRoleList { get; set; } = new(0);
        public List<LivingSituationLocation> LivingSituationLocationList { get; set; } = new(0);
        /// <summary>
        /// Recomputed on every read from the names of all plans' enrollment status choices,
        /// flattened and de-duplicated, so two plans offering the same name yield one entry.
        /// </summary>
        public List<string> EnrollmentStatusList => BenefitPlanList
            .SelectMany(bp => bp.EnrollmentStatusChoices)
            .Select(cr => cr.Name)
            .Distinct().ToList();

        public List<Extensions.EnumModel<PhoneType>> PhoneTypeList { get; set; } = Extensions.GetEnumModels<PhoneType>(true);

    }

    public static class SystemSettingExtensions
    {
        public static bool IsPace(this SystemSettings settings)
        {
            // Requires an exact, case-sensitive name match and a null EndDate. For example, a PACE
            // plan with an EndDate alongside another PACE plan with a null EndDate still returns
            // true.
            return settings.BenefitPlanList.Any(p => p.Name == "PACE" && p.EndDate == null);
        }
    }
}
