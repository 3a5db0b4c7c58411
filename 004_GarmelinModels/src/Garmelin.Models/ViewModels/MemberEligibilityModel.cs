/*
 * Holds one member's eligibility details: identity, address, care team, PCP, enrollment and
 * payment group values, and the care status at a start and an end date.
 */
using System;

namespace Garmelin.Models.ViewModels
{
    public class MemberEligibilityModel
    {
        public string MemberId { get; set; }
        public string Plan { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string StateId { get; set; }
        public string MiddleName { get; set; }
        /// <summary>
        /// Holds the full SSN string, not just the last four digits.
        /// </summary>
        public string Ssn { get; set; }
        public string ExternalId { get; set; }
        public string RaceEthnicity { get; set; }
        public DateTime? BirthDate { get; set; }
        public string Address1 { get; set; }
        public string County { get; set; }
        public string Zip { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string CareTeam { get; set; }
        public string PCP { get; set; }
        public string ProvidedServices { get; set; }
        public string EnrollmentStatus { get; set; }
        public string PaymentGroup { get; set; }
        /// <summary>
        /// A bool, so it defaults to false when unset.
        /// </summary>
        public bool IsLtcProgram { get; set; }
        public DateTime? PaymentGroupDate { get; set; }
        /// <summary>
        /// Enrollment and payment group dates are nullable, so a missing date stays null.
        /// </summary>
        public DateTime? EnrollmentActiveDate { get; set; }
        public DateTime? EnrollmentClosedDate { get; set; }
        public string CareStatusOnStartDate { get; set; }        
        public string CareStatusOnEndDate { get; set; }
        /// <summary>
        /// StartDate and EndDate are non-nullable, unlike the enrollment dates, so unset values
        /// read as DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Id, MemberId and ExternalId are three separate strings, and this type does not link
        /// them.
        /// </summary>
        public string Id { get; set; }
    }
}
