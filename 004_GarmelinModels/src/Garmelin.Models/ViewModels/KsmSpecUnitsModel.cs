/*
 * Holds one record of vendor, region, service period, person and per-service unit values. Some
 * unit values are int and others are string. Unset int units read as zero and unset string units
 * read as null, so code that reads them must handle both.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class KsmSpecUnitsModel
    {  

        public string RecordType { get; set; }

        public string VendorId { get; set; }

        public string VendorSite { get; set; }

        public string RegionId { get; set; }

        /// <summary>
        /// Non-nullable, so an unset service period reads as DateTime.MinValue.
        /// </summary>
        public DateTime ServicePeriod { get; set; }

        public string SsNumber { get; set; }
        
        public string LastName { get; set; }

        public string FirstName { get; set; }

        /// <summary>
        /// Int unit counts default to zero when they are never assigned.
        /// </summary>
        public int AdcUnits { get; set; }

        public int AssessmentCmUnits { get; set; }

        public int AssessmentHsUnits { get; set; }
        
        /// <summary>
        /// String unit fields stay null unless set, which differs from the zero default of the int
        /// fields.
        /// </summary>
        public string BathingAssistUnits { get; set; }

        public string CounselingUnits { get; set; }
        
        public string FriendlyVisitorUnits { get; set; }
        
        public string GuardianshipUnits { get; set; }

        public string HearingSrvIndUnits { get; set; }
        
        public string IndependentLivingUnits { get; set; }
        
        public string MedManagementUnits { get; set; }

        public int MonthlyMonitoringHsUnits { get; set; }

        public int MonthlyMonitoringCmUnits { get; set; }

        public int PersUnits { get; set; }

        public int ReassessmentHsUnits { get; set; }

        public string SeniorCompanionUnits { get; set; }

        public string SeniorPantryUnits { get; set; }

        public string SeniorProjectFreshUnits { get; set; }

        public string SteppingStonesUnits { get; set; }
        
        public string VisionRehabUnits { get; set; }

        /// <summary>
        /// Stored as a string like the text-typed unit fields. This type sets no format for it.
        /// </summary>
        public string Veterans { get; set; }
    }
}
