/*
 * Models one diagnosis submission: the claim source, member, provider, service dates and
 * diagnosis. BatchSubmissionInfo records each time the submission went out in a batch, with any
 * error codes that came back. GetRapsErrorDescription maps such a code to its text. Submissions
 * starts as an empty collection, so new entries can be added straight away.
 */
using System;
using System.Collections.ObjectModel;

namespace Garmelin.Models
{
    public class RapsSubmission : BaseEntity
	{
        public RapsSubmission()
        {
            // Only Submissions is created here. RevenueCodes and ProcedureCodes stay null until
            // assigned, so callers must check them before use.
            Submissions = new Collection<BatchSubmissionInfo>();
        }

        public RapsSubmissionStatus Status { get; set; }
        public RapsDiagnosisSource Source { get; set; }
        public string SourceClaimId { get; set; }
		public string PlaceOfService { get; set; }
		public string BillTypeCode { get; set; }

        public Collection<string> RevenueCodes { get; set; }
        public Collection<string> ProcedureCodes { get; set; }

        /// <summary>
        /// The name of the file imported if submitted via RapsImport UI.  null of submitted via API.
        /// </summary>
        public string SourceFileName { get; set; }

        public MemberInfo Member { get; set; }
        /// <summary>
        /// Holds the names exactly as imported, kept apart from the Member reference, which can be
        /// matched or changed later.
        /// </summary>
        public string ImportedMemberFirstName { get; set; }
        public string ImportedMemberLastName { get; set; }
        public string MedicareId { get; set; }  //hic in raps
        /// <summary>
        /// Sits beside MedicareId, so the submitted identifier stays unchanged when a corrected one
        /// is recorded.
        /// </summary>
        public string CorrectedMedicareId { get; set; }
        public DateTime DateOfBirth { get; set; }
        public RapsProviderType ProviderType { get; set; }
		public string ProviderName { get; set; }
		public string ProviderNpi { get; set; }
		public DateTime FromDate { get; set; }
        public DateTime ThruDate { get; set; }
        /// <summary>
        /// When true, the entry asks for removal of a diagnosis instead of adding one.
        /// </summary>
        public bool DeleteIndicator { get; set; }
        public DiagnosisCodeDescription DiagnosisCode { get; set; }  //clusters in raps
        public RiskAssessmentCode RiskAssessmentCode { get; set; }

        /// <summary>
        /// One entry per batch this submission was sent in. The MostRecent extension picks the
        /// newest by TransferDate.
        /// </summary>
        public Collection<BatchSubmissionInfo> Submissions { get; set; }
        public string Note { get; set; }
        public string ExcludedReason { get; set; }
        public string ValidationFailedReason { get; set; }
	}

    /// <summary>
    /// One transmission of a submission inside a batch. It holds the batch id, sequence number and
    /// the error codes returned for that transmission.
    /// </summary>
    public class BatchSubmissionInfo
    {
        public string RapsSubmissionBatchId { get; set; }
        public DateTime? TransferDate { get; set; }
        public string SequenceNumber { get; set; }
        /// <summary>
        /// These hold raw error codes, and GetRapsErrorDescription can turn any of them into
        /// readable text.
        /// </summary>
        public string DiagError1 { get; set; }
        public string DiagError2 { get; set; }
        public string RiskAssessmentCodeError { get; set; }
        /// <summary>
        /// Starts false when the entry is created.
        /// </summary>
        public bool ReturnFileLoaded { get; set; }
        /// <summary>
        /// Set in UTC when the object is built, so entries loaded from storage keep this value only
        /// if the serializer overwrites it.
        /// </summary>
        public DateTime CreatedDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Reads no field of the instance and simply looks up the given code. Matching is exact and
        /// case-sensitive on the whole string, so "301" matches but " 301" or "0301" does not. Null
        /// and any code not listed fall through to "Unknown Error". Entries 500, 502 and 503 say
        /// INFO ONLY in their text, which marks them as informational and not as rejections.
        /// </summary>
        public string GetRapsErrorDescription(string errorNumber)
        {
            
            var errorDescription = errorNumber switch
            {
                "264" => "YYY VALUE IS NOT EQUAL TO THE NUMBER OF DETAIL RECORDS",
                "272" => "SEQUENCE NUMBER ON YYY RECORD IS OUT OF SEQUENCE",
                "301" => "DETAIL RECORD MISSING FROM TRANSACTION",
                "302" => "MISSING / INVALID SEQUENCE NUMBER ON DETAIL RECORD",
                "303" => "SEQUENCE‐ERROR‐CODE FILLER NOT EQUAL TO SPACES",
                "304" => "HIC‐ERROR‐CODE FILLER NOT EQUAL TO SPACES",
                "305" => "DOB‐ERROR‐CODE FILLER NOT EQUAL TO SPACES",
                "306" => "DIAGNOSIS CODE FILLER NOT EQUAL TO SPACES",
                "307" => "DIAGNOSIS‐CLUSTER‐ERROR‐1 NOT EQUAL TO SPACES",
                "308" => "DIAGNOSIS‐CLUSTER‐ERROR‐2 NOT EQUAL TO SPACES",
                "309" => "SEQUENCE‐NUMBER ON DETAIL RECORD IS OUT OF SEQUENCE",
                "310" => "MISSING / INVALID HIC‐NO ON DETAIL RECORD",
                "311" => "AT LEAST ONE DIAGNOSIS CLUSTER REQUIRED ON TRANSACTION",
                "313" => "DELETE‐INDICATOR MUST BE EQUAL TO A SPACE OR \"D\" FOR DELETE",
                "314" => "INVALID DIAGNOSIS CODE FORMAT ON DETAIL RECORD",
                "315" => "CORRECTED HIC NOT EQUAL TO SPACES",
                "316" => "RISK ASSESSMENT CODE ERROR NOT EQUAL TO SPACES",
                "317" => "INVALID OVERPAYMENT‐ID ON BBB RECORD",
                "318" => "INVALID PAYMENT‐YEAR ON BBB RECORD",
                "319" => "INPUT PLAN NO ON BBB RECORD DOES NOT MATCH PLAN NO ON REMEDY TICKET",
                "350" => "INVALID PATIENT‐DOB ON CCC RECORD",
                "353" => "HIC NUMBER DOES NOT EXIST ON CME",
                "354" => "PATIENT DOB SUBMITTED DOES NOT MATCH DOB ON MBD",
                "360" => "BENEFICIARY MBI NUMBER MAY NOT BE USED BEFORE THE MBI TRANSITION DATE",
                "400" => "MISSING / INVALID PROVIDER‐TYPE ON DETAIL RECORD",
                "401" => "INVALID SERVICE FROM‐DATE ON DETAIL RECORD",
                "402" => "INVALID SERVICE THRU‐DATE ON DETAIL RECORD",
                "403" => "SERVICE THRU‐DATE IS OUTSIDE THE RISK ADJUSTMENT PROCESSING RANGE",
                "404" => "SERVICE FROM‐DATE MUST BE LESS THAN OR EQUAL TO THRU‐DATE",
                "405" => "DOB IS GREATER THAN SERVICE FROM‐DATE",
                "406" => "SERVICE FROM‐DATE IS NOT WITHIN MEDICARE ENTITLEMENT PERIOD",
                "407" => "SERVICE THRU‐DATE IS NOT WITHIN MEDICARE ENTITLEMENT PERIOD",
                "408" => "SERVICE FROM‐DATE IS NOT WITHIN MA ORG ENROLLMENT PERIOD",
                "409" => "SERVICE THRU‐DATE IS NOT WITHIN MA ORG ENROLLMENT PERIOD",
                "410" => "BENEFICIARY IS NOT ENROLLED IN ANY PLAN ON OR AFTER SERVICE FROM‐DATE",
                "411" => "SERVICE THRU‐DATE IS GREATER THAN DATE OF DEATH",
                "412" => "SERVICE FROM‐DATE GREATER THAN TRANSACTION DATE",
                "413" => "SERVICE THRU‐DATE GREATER THAN TRANSACTION DATE",
                "414" => "SERVICE THRU‐DATE GREATER THAN 09/30/2015 FOR ICD‐9 DIAGNOSIS",
                "415" => "SERVICE THRU‐DATE BEFORE 10/01/2015 FOR ICD‐10 DIAGNOSIS",
                "416" => " RISK ASSESSMENT CODE MUST BE EQUAL TO A VALID CODE",
                "417" => "DIAGNOSIS CODE IS REQUIRED IF RISK ASSESSMENT CODE PRESENT",
                "418" => "SERVICE YEAR IS CLOSED FOR DIAGNOSIS SUBMISSIONS",
                "419" => "DIAGNOSIS CODE PRESENT IN THE CLUSTER, RISK ASSESSMENT CODE IS MISSING",
                "420" => "DIAGNOSIS CLUSTER SUBMITTED FOR RESTRICTED SERVICE YEAR",
                "421" => "DELETE‐IND MUST BE EQUAL TO D FOR DELETE ON OPMT FILE",
                "422" => "SERVICE THRU‐DATE IS NOT WITHIN THE REPORTED PAYMENT YEAR",
                "423" => "DELETE IS NOT ALLOWED WITHOUT AN OPMT FILE AFTER FINAL SWEEP DATE",
                "424" => "SERVICE YEAR IS CLOSED FOR DIAGNOSIS DELETE SUBMISSIONS",
                "425" => "DIAGNOSIS DELETE CLUSTER SUBMITTED FOR RESTRICTED SERVICE YEAR",
                "450" => "DIAGNOSIS DOES NOT EXIST FOR THIS SERVICE THRU DATE",
                "451" => "SERVICE THRU‐DATE IS GREATER THAN DIAGNOSIS END DATE",
                "453" => "DIAGNOSIS CODE IS NOT APPROPRIATE FOR PATIENT SEX",
                "454" => "DIAGNOSIS IS VALID, BUT IS NOT SUFFICIENTLY SPECIFIC FOR RISK ADJUSTMENT GROUPING",
                "455" => "DIAGNOSIS CLUSTER NOT EDITED DUE TO RECORD FORMAT ERROR",
                "460" => "SERVICE FROM‐ AND THRU‐DATE SPAN IS GREATER THAN 31 DAYS",
                "490" => "COULD NOT DELETE; DIAGNOSIS CLUSTER NOT IN RAPS DATABASE BENEFICIARY RECORD",
                "491" => "DELETE ERROR, DIAGNOSIS CLUSTER PREVIOUSLY DELETED",
                "492" => "DIAGNOSIS CLUSTER WAS NOT SUCCESSFULLY DELETED. A DIAGNOSIS CLUSTER WITH THE SAME ATTRIBUTES WAS ALREADY DELETED FROM THE RAPS DATABASE ON THIS DATE",
                "500" => "BENEFICIARY HIC NUMBER HAS CHANGED ACCORDING TO CMS RECORDS; USE CORRECT HIC NUMBER FOR THE FUTURE SUBMISSIONS - INFO ONLY",
                "502" => "DIAGNOSIS CLUSTER WAS ACCEPTED BUT NOT STORED. A DIAGNOSIS CLUSTER WITH THE SAME ATTRIBUTES IS ALREADY STORED IN THE RAPS DATABASE - INFO ONLY",
                "503" => "BENEFICIARY MBI NUMBER HAS CHANGED ACCORDING TO CMS RECORDS; USE CORRECT MBI NUMBER FOR FUTURE SUBMISSIONS - INFO ONLY",
                _ => "Unknown Error",
            };

            return errorDescription;
        }
    }
}
