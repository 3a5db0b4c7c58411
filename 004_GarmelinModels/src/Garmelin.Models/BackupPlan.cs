/*
 * Records a member's emergency backup plan: evacuation and caregiver arrangements, the advance
 * directive and its location, whether medical equipment needs power and how that power is backed
 * up, and where the medication list is kept.
 */
using System;

namespace Garmelin.Models
{
    public class BackupPlan : BaseEntity
    {
        public MemberInfo Member { get; set; }
        public DateTime? LastReviewDate { get; set; }
        public string EvacuationPlan { get; set; }
        public string FriendsAndFamilyPlan { get; set; }
        public string AlternateCaregivers { get; set; }
        public string AdvancedDirective { get; set; }
        public string AdvancedDirectiveLocation { get; set; }
        public bool MedicalEquipmentRequiresPower { get; set; }
        public string PowerBackupSystemDescription { get; set; }
        public string MedListLocation { get; set; }
    }
}
