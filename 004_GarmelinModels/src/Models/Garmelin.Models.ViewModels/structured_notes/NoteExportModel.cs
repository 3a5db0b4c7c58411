/*
 * Flat export rows for structured notes, and a small request object that pairs an export operation
 * with note search parameters. An export row holds member details, the note's date, type and place
 * of service, and up to two provided services each with code, modifier and units. It also holds
 * timing, signer and void status, the note text and encounter submission details. The action
 * object carries an operation name, the NoteParameters that select notes, and an id.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models.ViewModels
{
    public class NoteExportModel
    {
        /// <summary>
        /// The Display name sets the export header to "MemberId".
        /// </summary>
        [Display(Name = "MemberId")]
        public string ExternalMemberId { get; set; }
        public string MemberFullName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string CountyAtNoteDate { get; set; }
        public string BenefitPlanNames { get; set; }
        public string IntakeSource { get; set; }
        /// <summary>
        /// A DateOnly, unlike the DateTime dates around it, so an intake date carries no time of
        /// day.
        /// </summary>
        public DateOnly? IntakeDate { get; set; }
        public string CareTeam { get; set; }
        public string NoteId { get; set; }
        public DateTime NoteDate { get; set; }
        public string NoteType { get; set; }
        public string PlaceOfService { get; set; }
        public string ProvidedServiceCode1 { get; set; }
        public string ProvidedServiceModifier1 { get; set; }
        public decimal? ProvidedServiceUnits1 { get; set; }
        public string ProvidedServiceCode2 { get; set; }
        public string ProvidedServiceModifier2 { get; set; }
        public decimal? ProvidedServiceUnits2 { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public int? TimeSpentMinutes { get; set; }
        public string Voided { get; set; }
        public string CreatedByUser { get; set; }
        public string SignedByUser { get; set; }
        public DateTime? SignedDateLocal { get; set; }  
        public string Text { get; set; }
        public string EncounterSubmissionId { get; set; }
        public bool IsMonthlyEncounterDuplicate { get; set; }
    }

    /// <summary>
    /// Carries the operation to run, the search that picks the notes, and an id.
    /// </summary>
    public class NoteExportAction
    {
        public string Operation { get; set; }
        public NoteParameters NoteParameters { get; set; }
        public string Id { get; set; }
    }
}
