/*
 * Models a member note and its reference data: the note with its date, type, narrative, timing,
 * form, tasks, care plan items, services, encounter fields and create/sign/void trail, plus a
 * short note reference, the note type with its flags and form, and the service rows a note lists.
 * Status and date status are derived from the note's own dates, not stored.
 */
using System.Collections.ObjectModel;

namespace Garmelin.Models;

public class Note : BaseEntity
{
    public MemberInfo MemberInfo { get; set; }
    public DateTime NoteDate { get; set; }
    public NoteType NoteTypeFull { get; set; }
    public BillingProviderInfo BillingProviderInfo { get; set; }
    public string Narrative { get; set; }
    public bool? FaceToFaceEncounter { get; set; }
    public DateTime? StartTime { get; set; }
    public DateTime? EndTime { get; set; }
    public int? Minutes { get; set; }
    public PlaceOfService? PlaceOfService { get; set; }
    public Form Form { get; set; }
    /// <summary>
    /// UserTasks starts null, unlike the three collections below, which start empty, so readers
    /// must allow for a missing list here.
    /// </summary>
    public ObservableCollection<UserTaskInfo> UserTasks { get; set; }
    public ObservableCollection<CarePlanItem> CarePlanItems { get; set; } = new();
    public List<ServiceAuthorizationNoteModel> CurrentAuthorizedServices { get; set; } = new();
    public List<UtilizedService> UtilizedServices { get; set; } = new();
    public EncounterExclusionReason? EncounterExclusionReason { get; set; }
    public string EncounterSubmissionId { get; set; }
    public bool IsMonthlyEncounterDuplicate { get; set; }
    public DateTime? VisibilediEncounterExtractDate { get; set; }
    public AppUserInfo Creator { get; set; }
    public DateTime? SignedDate { get; set; }
    public AppUserInfo Signer { get; set; }
    public DateTime? VoidDate { get; set; }
    public AppUserInfo Voider { get; set; }

    /// <summary>
    /// Void wins over signature: a note with both VoidDate and SignedDate reads Voided, and one
    /// with neither reads Draft.
    /// </summary>
    public string Status => VoidDate != null ? "Voided" : SignedDate != null ? "Signed" : "Draft";

    /// <summary>"Late Entry" when the note was written after its date, "Future Date" when before it (dates in the user's zone).</summary>
    public string NoteDateStatus(TimeZoneInfo timeZone)
    {
        // An unsaved note, with CreatedDate at its default, is judged against the current time.
        // SpecifyKind marks the stored value as UTC, because ConvertTimeFromUtc throws for a
        // Local-kind time.
        var written = CreatedDate == default ? DateTime.UtcNow : DateTime.SpecifyKind(CreatedDate, DateTimeKind.Utc);
        // A null zone falls back to the server's local zone. For example, a note created at 02:00
        // UTC and viewed at UTC−5 was written at 21:00 the day before, so that earlier day is
        // writtenDate.
        var writtenDate = TimeZoneInfo.ConvertTimeFromUtc(written, timeZone ?? TimeZoneInfo.Local).Date;
        // Only calendar days are compared, and NoteDate is taken as is, not converted. A NoteDate
        // on writtenDate's day gives an empty string.
        return NoteDate.Date < writtenDate ? "Late Entry" : NoteDate.Date > writtenDate ? "Future Date" : string.Empty;
    }
}

public class NoteInfo
{
    public string Id { get; set; }
    public string NoteType { get; set; }
}

public class NoteType : BaseEntity
{
    public string Name { get; set; }
    public bool MonthlyContact { get; set; }
    public bool BillingProvider { get; set; }
    public bool IncludeCurrentAuths { get; set; }
    public bool? Service { get; set; }
    public bool ServiceMinutesOptional { get; set; }
    public bool HidePlaceOfService { get; set; }
    public FormInfo Form { get; set; }
}

public class UtilizedService
{
    public string Code { get; set; }
    public string CodeDescription { get; set; }
    public string CodeDisplay { get; set; }
    public string Modifier { get; set; }
    public decimal Units { get; set; }
    public decimal CostPerUnit { get; set; }
    public UnitDefinition UnitDefinition { get; set; }
    public string ServiceAuthorizationId { get; set; }
    public string PriorAuthorizationNumber { get; set; }
}

public class ServiceAuthorizationNoteModel
{
    public string Id { get; set; }
    public string CodeRangeDisplay { get; set; }
    public string ProviderName { get; set; }
    public string FrequencyDisplay { get; set; }
}
