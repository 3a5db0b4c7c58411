/*
 * Defines one patient row of an export, with each column named by a Display label. Every property
 * is a string, including the date of birth, so values must be formatted before they are assigned
 * and are passed on as given. The row groups patient identity and contact data, then a first
 * attributed physician and practice unit, a managing organization, service preferences, a common
 * key, two insurer slots, more contact fields for the first physician and practice, a full second
 * physician and practice block, and two program slots.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class MemberAcrsModel
    {
        /// <summary>
        /// The property name differs from its label: ClientId is shown as Unique Patient ID.
        /// Tracing a column back to code therefore needs the label text.
        /// </summary>
        [Display(Name = "Unique Patient ID")]
        public string ClientId { get; set; }

        [Display(Name = "Secondary Client ID")]
        public string SecondClientId { get; set; }

        [Display(Name = "Patient First Name")]
        public string FirstName { get; set; }

        [Display(Name = "Patient Middle Initial")]
        public string MiddleInitial { get; set; }

        [Display(Name = "Patient Last Name")]
        public string LastName { get; set; }

        [Display(Name = "Patient Name Suffix")]
        public string Suffix { get; set; }

        /// <summary>
        /// Date of birth is a string, so the caller picks its format; nothing here parses or checks
        /// it.
        /// </summary>
        [Display(Name = "Patient Date of Birth")]
        public string Dob { get; set; }

        [Display(Name = "Gender")]
        public string Gender { get; set; }

        /// <summary>
        /// The label says last four, but the string type does not enforce a length or digits.
        /// </summary>
        [Display(Name = "SSN - Last 4")]
        public string SsnLastFour { get; set; }

        [Display(Name = "Patient Address 1")]
        public string Address1 { get; set; }

        [Display(Name = "Patient Address 2")]
        public string Address2 { get; set; }

        [Display(Name = "Patient City")]
        public string City { get; set; }

        [Display(Name = "Patient State")]
        public string State { get; set; }

        [Display(Name = "Patient Zip")]
        public string Zip { get; set; }

        /// <summary>
        /// Mobile and home phones are separate columns, and either can be left null.
        /// </summary>
        [Display(Name = "Patient Phone - Mobile")]
        public string PhoneMobile { get; set; }

        [Display(Name = "Patient Phone - Home")]
        public string PhoneHome { get; set; }

        /// <summary>
        /// These fields describe the first attributed physician. Their phone, fax, email and type
        /// are declared further down, after the insurer slots.
        /// </summary>
        [Display(Name = "Attributed Physician NPI")]
        public string PhysicianNpi { get; set; }

        [Display(Name = "Attributed Physician First Name")]
        public string PhysicianFirstName { get; set; }

        [Display(Name = "Attributed Physician Last Name")]
        public string PhysicianLastName { get; set; }

        [Display(Name = "Attributed Practice Unit OID")]
        public string PracticeUnitOid { get; set; }

        [Display(Name = "Attributed Practice Unit Name")]
        public string PracticeUnitName { get; set; }

        [Display(Name = "Managing Organization OID")]
        public string ManagingOrgOid { get; set; }

        [Display(Name = "Managing Organization Name")]
        public string ManagingOrgName { get; set; }

        /// <summary>
        /// Free text. This type does not check its content.
        /// </summary>
        [Display(Name = "Service Delivery Preferences")]
        public string ServiceDeliveryPreferences { get; set; }

        [Display(Name = "Common Key")]
        public string CommonKey { get; set; }

        /// <summary>
        /// Insurers are fixed at two slots, so a third insurer has no column.
        /// </summary>
        [Display(Name = "Insurer 1")]
        public string Insurer1 { get; set; }

        [Display(Name = "Insurance Plan 1")]
        public string InsurancePlan1 { get; set; }

        /// <summary>
        /// Labeled Insurance Number 1 but named Insurance1, while slot two is named
        /// InsuranceNumber2. Mapping code must use these exact names.
        /// </summary>
        [Display(Name = "Insurance Number 1")]
        public string Insurance1 { get; set; }

        [Display(Name = "Insurer 2")]
        public string Insurer2 { get; set; }

        [Display(Name = "Insurance Plan 2")]
        public string InsurancePlan2 { get; set; }

        [Display(Name = "Insurance Number 2")]
        public string InsuranceNumber2 { get; set; }

        /// <summary>
        /// Contact details for the first physician and practice follow. They match the second
        /// block's fields, which end in 2.
        /// </summary>
        [Display(Name = "Attributed Physician Type")]
        public string PhysicianType { get; set; }

        [Display(Name = "Attributed Physician Phone")]
        public string PhysicianPhone { get; set; }

        [Display(Name = "Attributed Physician Fax")]
        public string PhysicianFax { get; set; }

        [Display(Name = "Attributed Physician Email")]
        public string PhysicianEmail { get; set; }

        [Display(Name = "Practice Phone")]
        public string PracticePhone { get; set; }

        [Display(Name = "Practice Fax")]
        public string PracticeFax { get; set; }

        [Display(Name = "Practice Email")]
        public string PracticeEmail { get; set; }

        /// <summary>
        /// The second physician and practice block starts here and repeats the first block's fields
        /// with a 2 suffix.
        /// </summary>
        [Display(Name = "Attibuted Physician NPI 2")]
        public string PhysicianNpi2 { get; set; }

        [Display(Name = "Attributed Physician First Name 2")]
        public string PhysicianFirstName2 { get; set; }

        [Display(Name = "Attributed Physician Last Name 2")]
        public string PhysicianLastName2 { get; set; }

        [Display(Name = "Attributed Physician Type 2")]
        public string PhysicianType2 { get; set; }

        [Display(Name = "Attributed Physician Phone 2")]
        public string PhysicianPhone2 { get; set; }

        [Display(Name = "Attributed Physician Fax 2")]
        public string PhysicianFax2 { get; set; }

        [Display(Name = "Attributed Physician Email 2")]
        public string PhysicianEmail2 { get; set; }

        [Display(Name = "Attributed Practice Unit OID 2")]
        public string PracticeUnitOid2 { get; set; }

        [Display(Name = "Attributed Practice Unit Name 2")]
        public string PracticeUnitName2 { get; set; }

        [Display(Name = "Practice Phone 2")]
        public string PracticePhone2 { get; set; }

        [Display(Name = "Practice Fax 2")]
        public string PracticeFax2 { get; set; }

        [Display(Name = "Practice Email 2")]
        public string PracticeEmail2 { get; set; }

        /// <summary>
        /// Programs are fixed at two slots, as insurers are.
        /// </summary>
        [Display(Name = "Program 1")]
        public string Program1 { get; set; }

        [Display(Name = "Program 2")]
        public string Program2 { get; set; }
    }
}
