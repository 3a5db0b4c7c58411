/*
 * Stores a member's medication list as one entity. It holds the member snapshot, the medications
 * in a collection that starts empty, a default pharmacy with its details, and an optional pull
 * date.
 */
using Garmelin.Models.ViewModels;
using System;
using System.Collections.ObjectModel;

namespace Garmelin.Models
{
    public class MedicationList : BaseEntity
    {
        public MedicationList()
        {
            Medications = new ObservableCollection<Medication>();
        }

        public MemberInfo Member { get; set; }
        public ObservableCollection<Medication> Medications { get; set; }
        public string DefaultPharmacy { get; set; }
        public MedicationPharmacyModel DefaultPharmacyInfo { get; set; }
        public DateTime? PullDate { get; set; }
    }
}
