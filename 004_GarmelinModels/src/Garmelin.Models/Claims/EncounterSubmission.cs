/*
 * Adapts an encounter record to the I837Claim shape used for claim submission, tracks its
 * submission status and history, and derives the control number and frequency code sent with each
 * submission. EncounterSubmission wraps one Encounter and forwards nearly every claim field to it,
 * so Encounter must be set before those members are read. Status changes go through ChangeStatus,
 * which also appends a timestamped History entry, and Void builds on it.
 * CreatePayerClaimControlNumber and MapFrequencyCode both branch on Status and IsAccepted. The
 * query helpers near the end read the newest History entry that carries a batch id and report its
 * responses and rejections, optionally for one line.
 */
using Garmelin.Common;
using Garmelin.Common.Extensions;
using Garmelin.Master.Common.Interfaces;
using Garmelin.Models;
using Garmelin.Models.Interfaces;
using Garmelin.Models.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Garmelin.Models
{
    /// <summary>
    /// Status and IsAccepted are separate flags: Status moves through ChangeStatus, while
    /// IsAccepted is set directly and is not derived from Status or History.
    /// </summary>
    public class EncounterSubmission : BaseEntity, I837Claim
    {
        public Encounter Encounter { get; set; }
        /// <summary>
        /// Its trading partner name picks the subscriber identifier and the control number format
        /// for accepted resubmissions.
        /// </summary>
        public SubmissionConfigurationInfo SubmissionConfig { get; set; }

        /// <summary>
        /// Returned as the control number when an accepted encounter is resubmitted to a partner
        /// named "CMS".
        /// </summary>
        public string Tcn { get; set; }
        public Edi837SubmissionStatus Status { get; set; }
        public List<string> PrevalidationErrors { get; set; }
        /// <summary>
        /// Grows by one entry per ChangeStatus call; lookups sort it by Date and filter by status
        /// or batch id rather than relying on list order.
        /// </summary>
        public List<Edi837SubmissionHistory<Encounter>> History { get; set; }
        public bool IsAccepted { get; set; }

        /// <summary>
        /// These members read straight through Encounter, so each throws NullReferenceException
        /// while Encounter is unset.
        /// </summary>
        public ClaimType? ClaimType => Encounter.ClaimType;
        public decimal SubmittedCharges => Encounter.SubmittedCharges;
        public PlaceOfService PlaceOfServiceCode => Encounter.PlaceOfServiceCode;
        public string SourceId => Encounter.SourceId;

        public Claim.ClaimDiagnosis Diagnosis1 => Encounter.Diagnosis1;
        public Claim.ClaimDiagnosis Diagnosis2 => Encounter.Diagnosis2;
        public Claim.ClaimDiagnosis Diagnosis3 => Encounter.Diagnosis3;
        public Claim.ClaimDiagnosis Diagnosis4 => Encounter.Diagnosis4;
        public Claim.ClaimDiagnosis Diagnosis5 => Encounter.Diagnosis5;
        public Claim.ClaimDiagnosis Diagnosis6 => Encounter.Diagnosis6;
        public Claim.ClaimDiagnosis Diagnosis7 => Encounter.Diagnosis7;
        public Claim.ClaimDiagnosis Diagnosis8 => Encounter.Diagnosis8;
        public Claim.ClaimDiagnosis Diagnosis9 => Encounter.Diagnosis9;
        public Claim.ClaimDiagnosis Diagnosis10 => Encounter.Diagnosis10;
        public Claim.ClaimDiagnosis Diagnosis11 => Encounter.Diagnosis11;
        public Claim.ClaimDiagnosis Diagnosis12 => Encounter.Diagnosis12;

        public string RenderingProviderName => Encounter.RenderingProviderName;
        public string RenderingProviderTaxonomy => Encounter.RenderingProviderTaxonomy;
        public string RenderingProviderNpi => Encounter.RenderingProviderNpi;

        public string ReferringProviderFirstName => Encounter.ReferringProviderFirstName;
        public string ReferringProviderLastName => Encounter.ReferringProviderLastName;
        public string ReferringProviderNpi => Encounter.ReferringProviderNpi;

        public string MemberLastName => Encounter.MemberLastName;
        public string MemberFirstName => Encounter.MemberFirstName;
        public string MemberMiddleName => Encounter.MemberMiddleName;
        public SimpleAddress MemberAddress => Encounter.MemberAddress;
        public DateTime MemberBirthDate => Encounter.MemberBirthDate;
        /// <summary>
        /// Encounter.MemberGender is not nullable, so this lifted value always has a value.
        /// </summary>
        public Gender? MemberGender => Encounter.MemberGender;
        /// <summary>
        /// A null SubmissionConfig gives a null name, which falls to the discard arm along with any
        /// unlisted name, so the Medicaid identifier is the default; only "CMS" yields the Medicare
        /// identifier.
        /// </summary>
        public string SubscriberPrimaryIdentifier =>
            SubmissionConfig?.TradingPartnerName switch
            {
                "MDHHS" => Encounter.MedicaidId,
                "CMS" => Encounter.MedicareId,
                _ => Encounter.MedicaidId,
            };

        public string PriorAuthorizationNumber => Encounter.PriorAuthorizationNumber;
        public BillingProviderInfo BillingProvider => Encounter.BillingProvider;
        public SimpleAddress BillingProviderAddress => Encounter.BillingProviderAddress;
        public string ExternalMemberId => Encounter.ExternalMemberId;

        public IEnumerable<I837ClaimLine> ClaimLines()
        {
            // Cast is deferred and runs over the encounter's live list; it cannot fail on elements
            // because EncounterLine implements I837ClaimLine.
            return Encounter.EncounterLines.Cast<I837ClaimLine>();
        }

        public PayerResponsibility PayerResponsibility => Encounter.PayerResponsibility;
        public List<ClaimOtherSubscriberInformation> OtherSubscriberInformation()
        {
            // Returns the encounter's own list, so changes made by callers land on the encounter;
            // it is null until assigned, since Encounter does not initialize it.
            return Encounter.OtherSubscriberInformation;
        }

        public string CliaNumber => Encounter.CliaNumber;
        /// <summary>
        /// Always null here; the referring provider is exposed through the separate first name,
        /// last name and NPI members.
        /// </summary>
        public string ReferringProviderName => null;
        /// <summary>
        /// Always null.
        /// </summary>
        public ClaimServiceFacilityLocation ClaimServiceFacilityLocation => null;
        public SimpleAddress AmbulancePickupAddress => Encounter.AmbulancePickupAddress;
        public SimpleAddress AmbulanceDropoffAddress => Encounter.AmbulanceDropoffAddress;
        public Claim.ClaimInstitutionalFields GetInstitutionalFields()
        {
            return Encounter.InstitutionalFields;
        }

        public DateTime? HospitalizationStartDate => Encounter.HospitalizationStartDate;
        public DateTime? HospitalizationEndDate => Encounter.HospitalizationEndDate;
        public string RenderingProviderFirstName => Encounter.RenderingProviderFirstName;
        public string RenderingProviderLastName => Encounter.RenderingProviderLastName;

        public EncounterSubmission()
        {
            // Both lists start empty so ChangeStatus and prevalidation can append without null
            // checks.
            History = new List<Edi837SubmissionHistory<Encounter>>();
            PrevalidationErrors = new List<string>();
        }


        /// <summary>
        /// Builds the claim control number. A first submission or a never-accepted resubmission
        /// gets "prefix.shortId"; for example, with Status ToSubmit and prefix "ENC" the result is
        /// "ENC." followed by Id.ToShortId(). An accepted resubmission instead reuses an identifier
        /// tied to the earlier acceptance.
        /// </summary>
        public string CreatePayerClaimControlNumber(string prefix = null)
        {
            // Runs before any status check, so a prefix is required even on the branch that
            // returns Tcn and never uses it; the null default only turns an omitted argument into
            // ArgumentNullException.
            if (prefix == null)
            {
                throw new ArgumentNullException(nameof(prefix));
            }

            if (Status == Edi837SubmissionStatus.ToSubmit)
            {
                return $"{prefix}.{Id.ToShortId()}";
            }

            if (Status == Edi837SubmissionStatus.ToResubmit)
            {
                // SubmissionConfig must be non-null here, unlike in SubscriberPrimaryIdentifier.
                // The "MDHHS" branch also needs at least one History entry with status Accepted;
                // otherwise FirstOrDefault yields null before its batch id is read.
                if (IsAccepted)
                {
                    // You cannot resubmit a step by sending the Payer Claim Control Number, but instead 
                    // you must use the accepted Transaction Control Number value from the most recent 277 response.
                    if (SubmissionConfig.TradingPartnerName == "CMS")
                    {
                        // Whatever Tcn currently holds is returned as is, including null.
                        return Tcn;
                    }

                    // You can resubmit a claim by sending the Payer Claim Control Number with a frequency code indicating
                    // a corrected claim (frequency code = 7)
                    if (SubmissionConfig.TradingPartnerName == "MDHHS")
                    {
                        // Grab the Batch ID from the history element that most recently was accepted
                        // then create a CCN from the GS_ID of that batch and the Encounter.Id
                        return History.Where(h => h.Status == Edi837SubmissionStatus.Accepted)
                                      .OrderByDescending(h => h.Date)
                                      .FirstOrDefault().Edi837SubmissionBatchId.ToShortId() + "." + Id.ToShortId();
                    }
                    // Reached only for an accepted resubmission whose partner name matches neither
                    // branch.
                    throw new Exception($"Unable to create an ERN for Encounter {Id}");
                }

                // A resubmission that was never accepted is numbered like a first submission.
                return $"{prefix}.{Id.ToShortId()}";
            }

            // Any status other than ToSubmit or ToResubmit ends here, including Excluded as set by
            // Void.
            throw new Exception($"Unable to create an ERN for Encounter {Id}");
        }

        /// <summary>
        /// Chooses the claim frequency code from Status, Encounter.Void and IsAccepted, checked in
        /// that order.
        /// </summary>
        public string MapFrequencyCode()
        {
            if (Status == Edi837SubmissionStatus.ToSubmit)
            {
                return "1";
            }

            if (Status == Edi837SubmissionStatus.ToResubmit)
            {
                // Void is checked before IsAccepted, so an encounter that the Void extension marks
                // (accepted, flagged Void, set to ToResubmit) gets "8" rather than "7".
                if (Encounter.Void)
                {
                    return "8";
                }

                if (IsAccepted)
                {
                    return "7";
                }

                // Not Accepted
                return "1";
            }

            // Excluded, which Void sets for encounters that were never accepted, is among the
            // statuses that throw here.
            throw new Exception($"Could not determine Claim Frequency Code for {Encounter.SourceId}");
        }
    }

    /// <summary>
    /// Holds one encounter's data; EncounterSubmission forwards its fields, and the extension
    /// methods read its diagnoses and lines.
    /// </summary>
    public class Encounter
    {
        // Object with complete member information
        public MemberInfo Member { get; set; }

        public string MemberId { get; set; }
        public string MemberFirstName { get; set; }
        public string MemberLastName { get; set; }
        public string MemberMiddleName { get; set; }
        public string ExternalMemberId { get; set; }
        /// <summary>
        /// SubscriberPrimaryIdentifier chooses between this and MedicareId by trading partner name.
        /// </summary>
        public string MedicaidId { get; set; }
        public string MedicareId { get; set; }
        /// <summary>
        /// Not nullable here, although EncounterSubmission exposes it as Gender?.
        /// </summary>
        public Gender MemberGender { get; set; }
        public DateTime MemberBirthDate { get; set; }
        public SimpleAddress MemberAddress { get; set; }
        public BillingProviderInfo BillingProvider { get; set; }
        public SimpleAddress BillingProviderAddress { get; set; }

        public string RenderingProviderName { get; set; }
        public string RenderingProviderFirstName { get; set; }
        public string RenderingProviderLastName { get; set; }
        public string RenderingProviderTaxonomy { get; set; }
        public string RenderingProviderNpi { get; set; }

        public string ReferringProviderFirstName { get; set; }
        public string ReferringProviderLastName { get; set; }
        public string ReferringProviderNpi { get; set; }

        public PlaceOfService PlaceOfServiceCode { get; set; }

        /// <summary>
        /// There are twelve slots, but Diagnoses yields only the first eight and
        /// GetDiagnosisCodeByPointer maps only the first four.
        /// </summary>
        public Claim.ClaimDiagnosis Diagnosis1 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis2 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis3 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis4 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis5 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis6 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis7 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis8 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis9 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis10 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis11 { get; set; }
        public Claim.ClaimDiagnosis Diagnosis12 { get; set; }

        public decimal SubmittedCharges { get; set; }

        public decimal BilledAmount { get; set; }
        public decimal ApprovedAmount { get; set; }
        public string PriorAuthorizationNumber { get; set; }
        public string CliaNumber { get; set; }

        // Line Information
        public List<EncounterLine> EncounterLines { get; set; }
        /// <summary>
        /// The Void extension sets this for accepted encounters, and MapFrequencyCode checks it
        /// first on resubmission.
        /// </summary>
        public bool Void { get; set; }
        public string SourceId { get; set; }
        public List<string> SecondarySourceIds { get; set; }

        public PayerResponsibility PayerResponsibility { get; set; }
        /// <summary>
        /// Unlike EncounterLines, this and SecondarySourceIds are not initialized by the
        /// constructor and stay null until assigned.
        /// </summary>
        public List<ClaimOtherSubscriberInformation> OtherSubscriberInformation { get; set; }

        // Service facility location
        public string ServiceFacilityLocationName { get; set; }
        public string ServiceFacilityLocationNpi { get; set; }
        public ClaimType? ClaimType { get; set; }
        public SimpleAddress AmbulancePickupAddress { get; set; }
        public SimpleAddress AmbulanceDropoffAddress { get; set; }
        public DateTime? HospitalizationStartDate { get; set; }
        public DateTime? HospitalizationEndDate { get; set; }
        public DateTime? StatementStartDate { get; set; }
        public DateTime? StatementEndDate { get; set; }

        // Institution/Inpatient Only Elements
        public Claim.ClaimInstitutionalFields InstitutionalFields { get; set; }


        public Encounter()
        {
            // Starts empty so ClaimLines can enumerate it without a null check.
            EncounterLines = new List<EncounterLine>();
        }
    }

    public static class EncounterSubmissionExtensions
    {
        public static string FormatFullNameLastFirstId(this EncounterSubmission encounterSubmission)
        {
            // Produces "Last, First (ExternalMemberId)"; null parts become empty text, so a member
            // with no names still yields ", (id)".
            return $"{encounterSubmission.Encounter.MemberLastName}, {encounterSubmission.Encounter.MemberFirstName} ({encounterSubmission.Encounter.ExternalMemberId})";
        }

        /// <summary>
        /// An accepted encounter is flagged Void and queued as ToResubmit, which makes
        /// MapFrequencyCode return "8". An unaccepted one is only set to Excluded, after which
        /// CreatePayerClaimControlNumber and MapFrequencyCode throw.
        /// </summary>
        public static void Void(this EncounterSubmission encounterSubmission)
        {
            if (encounterSubmission.IsAccepted)
            {
                encounterSubmission.Encounter.Void = true;
                encounterSubmission.ChangeStatus(Edi837SubmissionStatus.ToResubmit);
            }
            else
            {
                encounterSubmission.ChangeStatus(Edi837SubmissionStatus.Excluded);
            }
        }

        /// <summary>
        /// Status and History change together. The entry gets the UTC time and the current
        /// Encounter; without batchId its batch id is null, so Recent(true) passes over plain
        /// status changes such as those made by Void.
        /// </summary>
        public static void ChangeStatus(this EncounterSubmission encounterSubmission, Edi837SubmissionStatus status, string batchId = null)
        {
            encounterSubmission.Status = status;
            encounterSubmission.History.Add(new Edi837SubmissionHistory<Encounter>
            {
                Date = DateTime.UtcNow,
                Data = encounterSubmission.Encounter,
                Status = status,
                Edi837SubmissionBatchId = batchId
            });
        }

        public static bool HasModifiers(this EncounterLine encounterLine)
        {
            // True exactly when Modifiers would yield at least one value.
            return encounterLine.Modifier1.IsNotNullOrEmpty()
                || encounterLine.Modifier2.IsNotNullOrEmpty()
                || encounterLine.Modifier3.IsNotNullOrEmpty()
                || encounterLine.Modifier4.IsNotNullOrEmpty();
        }

        /// <summary>
        /// Yields the non-empty modifiers in slot order and skips gaps; with only Modifier1 and
        /// Modifier3 set it yields two items, the second being Modifier3.
        /// </summary>
        public static IEnumerable<string> Modifiers(this EncounterLine encounterLine)
        {
            if (encounterLine.Modifier1.IsNotNullOrEmpty())
            {
                yield return encounterLine.Modifier1;
            }

            if (encounterLine.Modifier2.IsNotNullOrEmpty())
            {
                yield return encounterLine.Modifier2;
            }

            if (encounterLine.Modifier3.IsNotNullOrEmpty())
            {
                yield return encounterLine.Modifier3;
            }

            if (encounterLine.Modifier4.IsNotNullOrEmpty())
            {
                yield return encounterLine.Modifier4;
            }
        }

        public static string GetDiagnosisCodeByPointer(this Encounter encounter, char? pointer)
        {
            // 'A' through 'D' map to Diagnosis1 to Diagnosis4. A null pointer or any other
            // character, including lowercase, gives an empty string, while a mapped letter whose
            // diagnosis is unset gives null. For example, 'C' with Diagnosis3 present returns that
            // diagnosis's formatted code.
            return pointer switch
            {
                'A' => encounter.Diagnosis1?.DiagnosisCodeInfo.CodeFormatted,
                'B' => encounter.Diagnosis2?.DiagnosisCodeInfo.CodeFormatted,
                'C' => encounter.Diagnosis3?.DiagnosisCodeInfo.CodeFormatted,
                'D' => encounter.Diagnosis4?.DiagnosisCodeInfo.CodeFormatted,
                _ => "",
            };
        }

        /// <summary>
        /// Yields the code info of each of Diagnosis1 to Diagnosis8 that is set, in slot order;
        /// Diagnosis9 to Diagnosis12 are not read. Because gaps are skipped, an item's position
        /// need not match its slot.
        /// </summary>
        public static IEnumerable<DiagnosisCodeDescription> Diagnoses(this Encounter encounter)
        {
            if (encounter.Diagnosis1 != null)
            {
                yield return encounter.Diagnosis1.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis2 != null)
            {
                yield return encounter.Diagnosis2.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis3 != null)
            {
                yield return encounter.Diagnosis3.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis4 != null)
            {
                yield return encounter.Diagnosis4.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis5 != null)
            {
                yield return encounter.Diagnosis5.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis6 != null)
            {
                yield return encounter.Diagnosis6.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis7 != null)
            {
                yield return encounter.Diagnosis7.DiagnosisCodeInfo;
            }

            if (encounter.Diagnosis8 != null)
            {
                yield return encounter.Diagnosis8.DiagnosisCodeInfo;
            }
        }

        /// <summary>
        /// Yields the formatted codes of the line's set diagnoses in slot order and skips null
        /// slots; with only Diagnosis2 and Diagnosis4 set it yields two codes.
        /// </summary>
        public static IEnumerable<string> DiagnosisCodes(this EncounterLine encounterLine)
        {
            if (encounterLine.Diagnosis1 != null)
            {
                yield return encounterLine.Diagnosis1.CodeFormatted;
            }

            if (encounterLine.Diagnosis2 != null)
            {
                yield return encounterLine.Diagnosis2.CodeFormatted;
            }

            if (encounterLine.Diagnosis3 != null)
            {
                yield return encounterLine.Diagnosis3.CodeFormatted;
            }

            if (encounterLine.Diagnosis4 != null)
            {
                yield return encounterLine.Diagnosis4.CodeFormatted;
            }
        }

        /// <summary>
        /// Returns the entry with the latest Date, or null when none qualify; with
        /// batchSubmissionOnly the predicate keeps only entries that have a batch id.
        /// OrderByDescending is stable, so on equal Dates the entry added earlier wins.
        /// </summary>
        public static Edi837SubmissionHistory<T> Recent<T>(this List<Edi837SubmissionHistory<T>> histories, bool batchSubmissionOnly = false)
        {
            return histories
                .WhereIf(batchSubmissionOnly, h => h.Edi837SubmissionBatchId.IsNotNullOrEmpty())
                .OrderByDescending(h => h.Date)
                .FirstOrDefault();
        }

        /// <summary>
        /// Reads rejections from the newest batch-linked entry, so status-only entries added later
        /// by ChangeStatus do not hide them. A null lineNumber returns rejections for every line.
        /// </summary>
        public static IEnumerable<RejectionError> CurrentRejectionErrors(this EncounterSubmission encounterSubmission, int? lineNumber)
        {
            // The null-conditional and coalescing operators together turn both "no batch-linked
            // entry" and "null Responses" into an empty result.
            var responses = encounterSubmission.History.Recent(true)?.Responses ?? new List<Edi837EncounterSubmissionResponse>();

            return responses
                .WhereIf(lineNumber.HasValue, r => r.LineNumber == lineNumber.Value)
                .Where(r => r.Status == Edi837SubmissionResponseStatus.Rejected)
                .Select(r => new RejectionError
                {
                    Code = r.StatusCode,
                    Description = r.StatusDescription
                });
        }

        /// <summary>
        /// Like CurrentRejectionErrors, but it keeps every response status and returns a
        /// materialized list; the default null lineNumber returns all lines.
        /// </summary>
        public static List<Edi837EncounterSubmissionResponse> CurrentResponses(this EncounterSubmission encounterSubmission, int? lineNumber = default)
        {
            var recent = encounterSubmission.History.Recent(true);
            if (recent == null)
            {
                return new List<Edi837EncounterSubmissionResponse>();
            }

            return recent.Responses
                .WhereIf(lineNumber.HasValue, r => r.LineNumber == lineNumber.Value)
                .ToList();
        }
    }

    public class EncounterLine : I837ClaimLine
    {
        // Claim line code
        public int Sequence { get; set; }

        /// <summary>
        /// Service date for the claim line
        /// </summary>
        public DateTime FromDate { get; set; }

        /// <summary>
        /// Service date for the claim line
        /// </summary>
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Place of service for the claim line
        /// </summary>
        public PlaceOfService PlaceOfServiceCode { get; set; }

        /// <summary>
        /// Procedure Code
        /// </summary>
        public string ProcedureCode { get; set; } // HCPCS or CPT

        public float Units { get; set; }
        public ClaimServiceUnitType? UnitType { get; set; }

        public DiagnosisCodeDescription Diagnosis1 { get; set; }
        public DiagnosisCodeDescription Diagnosis2 { get; set; }
        public DiagnosisCodeDescription Diagnosis3 { get; set; }
        public DiagnosisCodeDescription Diagnosis4 { get; set; }

        public string Modifier1 { get; set; }
        public string Modifier2 { get; set; }
        public string Modifier3 { get; set; }
        public string Modifier4 { get; set; }

        public decimal SubmittedCharges { get; set; }

        public decimal BilledAmount { get; set; }
        public decimal ApprovedAmount { get; set; }

        public DateTime? PaidDate { get; set; }

        public string StandardizedRemarkCode { get; set; }
        /// <summary>
        /// Null until assigned, since nothing here initializes it.
        /// </summary>
        public List<LineAdjudicationInformation> LineAdjudicationInformation { get; set; }

        // Rendering provider rendering this line
        // This is not required
        public string RenderingProviderName { get; set; }
        public string RenderingProviderFirstName { get; set; }
        public string RenderingProviderLastName { get; set; }
        public string RenderingProviderNpi { get; set; }
        public SimpleAddress RenderingProviderAddress { get; set; }

        public EncounterExclusionReason? ExcludeEncounterReason { get; set; }
        /// <summary>
        /// A line counts as excluded exactly when a reason is set, so clearing the reason includes
        /// it again.
        /// </summary>
        public bool Exclude => ExcludeEncounterReason.HasValue;

        public string RevenueCode { get; set; }
    }

    public class Eob
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
