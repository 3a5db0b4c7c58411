/*
 * Defines the full member record: names, payer identifiers, demographics, contact fields and child
 * collections. It also defines the Medicare coverage details and diagnosis entries hung from the
 * member. The constructor creates every collection plus MemberGroup and Medicare, so a new member
 * can be edited without null checks. MedicareId exists both on Member and on Medicare, and nothing
 * here keeps the two in step. ChangeVector meets the ITracksChangeVector contract.
 */
using Garmelin.Common.Extensions;
using static Garmelin.Models.Extensions;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Garmelin.Models
{
    public class Member : BaseEntity, ITracksChangeVector
    {
        /// <summary>
        /// Creates the five collections empty and MemberGroup and Medicare as default instances.
        /// Anything that replaces them after construction can bring nulls back.
        /// </summary>
        public Member()
        {
            Addresses = new ObservableCollection<Address>();
            Enrollments = new ObservableCollection<Enrollment>();
            Diagnosis = new ObservableCollection<Diagnosis>();
            Contacts = new ObservableCollection<Contact>();
            LivingSituations = new ObservableCollection<LivingSituation>();
            MemberGroup = new MemberGroupInfo();
            Medicare = new Medicare();
        }

        [Required]
        public string FirstName { get; set; }
        [Required]
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string PreferredName { get; set; }
        public bool Active { get; set; }

        public string Ssn { get; set; }

        public string MedicaidId { get; set; }
        public float MedicaidShareOfCost { get; set; }
        public DateTime? MedicaidEnrolledDate { get; set; }
        public string MedicaidPETCode { get; set; }

        public string ExternalMemberId { get; set; }
        public string StateProgramCode { get; set; }

        public string OtherId1 { get; set; }
        public string OtherId2 { get; set; }

        public DateTime? BirthDate { get; set; }

        /// <summary>
        /// If our birthdate is documented in our external or other documentation.
        /// </summary>
        public DateTime? BirthDateDocumented { get; set; }

        public DateTime? DeathDate { get; set; }
        public Gender? Gender { get; set; }
        public SexualOrientation? SexualOrientation { get; set; }
        public string Language { get; set; }
        public string Language2 { get; set; }
        public string Ethnicity { get; set; }
        public string Race { get; set; }
        public string ServiceLevel { get; set; }
        public MaritalStatus? MaritalStatus { get; set; }
        public string Email { get; set; }
        public bool EmailHipaaConsent { get; set; }


        public string Phone1 { get; set; }
        /// <summary>
        /// Each phone number has its own type field in the matching position (Phone1 with
        /// Phone1Type, and so on).
        /// </summary>
        public PhoneType Phone1Type { get; set; }
        public string Phone2 { get; set; }
        public PhoneType Phone2Type { get; set; }
        public string Phone3 { get; set; }
        public PhoneType Phone3Type { get; set; }

        public MemberGroupInfo MemberGroup { get; set; }
        public VeteranRelationship? VeteranRelationship { get; set; }
        public string VeteranId { get; set; }

        public bool PendClaims { get; set; }

        public bool DonationOptOut { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Last phi payload sync. Could be inbound or outbound sync.
        /// </summary>
        public DateTime? LastIntegrationSyncUtc { get; set; }

        public string MedicareId { get; set; }
        public Medicare Medicare { get; set; }

        public ObservableCollection<Address> Addresses { get; set; }

        /// <summary>
        /// Each enrollment keeps its own dated status, care team and payment group history, so a
        /// member's current state depends on which enrollment is read.
        /// </summary>
        public ObservableCollection<Enrollment> Enrollments { get; set; }

        public ObservableCollection<Diagnosis> Diagnosis { get; set; }

        public ObservableCollection<Contact> Contacts { get; set; }

        public ObservableCollection<LivingSituation> LivingSituations { get; set; }

        public string ChangeVector { get; set; }

    }

    /// <summary>
    /// Medicare coverage for a member. A null part effective date means no date is recorded for
    /// that part. Payments are decimal, while the risk adjustment factors are float.
    /// </summary>
    public class Medicare
    {
        public string MedicareId { get; set; }

        public DateTime? PartAEffectiveDate { get; set; }
        public DateTime? PartBEffectiveDate { get; set; }
        public DateTime? PartCEffectiveDate { get; set; }
        public DateTime? PartDEffectiveDate { get; set; }
        public string PartC_CompanyName { get; set; }
        public string PartD_CompanyName { get; set; }
        public string PartD_Phone { get; set; }
        public string PartD_Id { get; set; }

        /// <summary>
        /// Risk Adjustment Factor
        /// </summary>
        public float PartA_RAF { get; set; }

        /// <summary>
        /// Risk Adjustment Factor
        /// </summary>
        public float PartB_RAF { get; set; }

        /// <summary>
        /// Risk Adjustment Factor
        /// </summary>
        public float PartD_RAF { get; set; }

        public decimal PartA_Payment { get; set; }
        public decimal PartB_Payment { get; set; }
        public decimal PartD_Payment { get; set; }

        public bool Esrd { get; set; }
    }

    /// <summary>
    /// One diagnosis on the member. DiagnosisCode is required with its own message, and Sequence
    /// and Status come with the entry.
    /// </summary>
    public class Diagnosis
    {
        [Required(ErrorMessage = "Diagnosis code is required.")]
        public DiagnosisCodeDescription DiagnosisCode { get; set; }
        public int Sequence { get; set; }
        public DateTime? OnsetDate { get; set; }
        public string Note { get; set; }
        public Models.DiagnosisStatus Status { get; set; }

        public string DiagnosisSource { get; set; }
    }
}
