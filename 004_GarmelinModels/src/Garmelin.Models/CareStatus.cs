/*
 * Wraps a CareStatus as a typed submission record, and defines a flat eligibility row whose
 * nullable dates and Success/ErrorMessage pair describe one query result that can be written out
 * as a CSV line.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Garmelin.Models
{
    public class CareStatusSubmissionRecord : SubmissionRecord<CareStatus>
    {
        /// <summary>
        /// Leaves Data and Type unset; only the base parameterless constructor runs.
        /// </summary>
        public CareStatusSubmissionRecord() : base()
        {
        }

        /// <summary>
        /// Passes the status's EffectiveDate and RecordChangeType to the base along with clientId
        /// and intakeDate, then stores the status itself as Data. careStatus must be non-null,
        /// because its members are read in the base call before this body runs.
        /// </summary>
        public CareStatusSubmissionRecord(CareStatus careStatus, DateOnly intakeDate, SubmissionRecordType type, string clientId) :
            base(clientId, intakeDate, careStatus.EffectiveDate, careStatus.RecordChangeType)
        {
            Data = careStatus;
            Type = type;
        }
    }

    public class ChampsEligibility : BaseEntity
    {
        public string ChampsProviderId { get; set; } // CIM_Agency_Name

        public string FIRST_NAME { get; set; } // FIRST_NAME

        public string LAST_NAME { get; set; } // LAST_NAME

        public string MedicaidId { get; set; } // MCD: ID

        public string Ssn { get; set; } // SSN: SSN

        public DateTime? DateOfBirth { get; set; } // Date_of_Birth

        public DateTime? DateOfDeath { get; set; } // Date_Of_Death

        public string EnrollmentSID { get; set; } // Enrollment.SID:

        public DateTime? EnrollmentStartDate { get; set; } // EnrollmentStart

        public DateTime? EnrollmentEndDate { get; set; } // Enrollment End

        public string Status { get; set; } // METS STATUS

        public string PET_Code { get; set; } // PET

        public DateTime? PET_Start { get; set; } // PET_START

        public DateTime? PET_End { get; set; } // PET_End

        public DateTime? ModifiedDate { get; set; }

        public string PetCode_1 { get; set; } // PET_Code

        public DateTime? BenefitPlanHistory_Start { get; set; } // This is for filtering

        public DateTime? BenefitPlanHistory_End { get; set; } // This is for filtering

        public string ErrorMessage { get; set; } // This is for errors

        public string MemberId { get; set; } // MemberId

        /// <summary>
        /// Defaults to true, so a new row reads as successful unless something sets it false.
        /// </summary>
        public bool Success { get; set; } = true;

        public DateTime Query_Date { get; set; }

        public string GetCsvHeader()
        {
            return "CIM_Agency_Name,LAST_NAME,FIRST_NAME";
        }

        public string ToCsvString()
        {
            // The names are wrapped in double quotes so that a comma inside a name does not split
            // the column, while the ID is written unquoted.
            return $"{MedicaidId},\"{LAST_NAME}\",\"{FIRST_NAME}\"";
        }
    }
}
