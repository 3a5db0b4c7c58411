/*
 * Defines the contracts the model classes share. These cover dated records, which have either an
 * effective date with a settable status or a start with an optional end. They also cover import
 * rows that carry a success flag and error text and expose CSV text and a CSV header. The rest are
 * procedure and revenue code ranges, code payments, authorizations, 837 claim lines with four
 * diagnosis slots and an exclude flag, submitted records with status, errors, history and change
 * type, a change vector, and an attached form.
 */
namespace Garmelin.Models;

public interface IHasEffectiveDate
{
    DateTime EffectiveDate { get; }
    /// <summary>
    /// Through this interface the date is read-only but its status can be set, so code holding only
    /// the interface can mark the status without touching the date.
    /// </summary>
    EffectiveDateStatusType EffectiveDateStatus { get; set; }
}

public interface IHasStartEndDate
{
    DateTime StartDate { get; }
    DateTime? EndDate { get; }
}

public interface IImportRecord
{
    bool Success { get; set; }
    string ErrorMessage { get; set; }
    string ToCsvString();
    string GetCsvHeader();
}

public interface IImportFileOptions { }

public interface ICodeRange
{
    string ProcedureCodeStart { get; }
    string ProcedureCodeEnd { get; }
    string RevenueCodeStart { get; }
    string RevenueCodeEnd { get; }
    bool IsNumeric { get; }
}

public interface ICodePayment
{
    string Description { get; }
    string ProcedureCodeStart { get; }
    string ProcedureCodeEnd { get; }
    string Modifier { get; }
    bool IsNumeric { get; }
}

public interface IAuthorization
{
    string Id { get; }
    BenefitPlanInfo BenefitPlan { get; }
    string AuthorizationNumber { get; }
}

public interface I837ClaimLine
{
    DiagnosisCodeDescription Diagnosis1 { get; }
    DiagnosisCodeDescription Diagnosis2 { get; }
    DiagnosisCodeDescription Diagnosis3 { get; }
    DiagnosisCodeDescription Diagnosis4 { get; }
    bool Exclude { get; }
}

public interface ISubmittable
{
    SubmissionStatus SubmissionStatus { get; set; }
    List<string> CurrentErrors { get; set; }
    SubmissionStatus? CimStatus { get; set; }
    List<SubmissionInfo> Submissions { get; set; }
    SubmissionRecordType? RecordType { get; }
    SubmissionRecordChangeType RecordChangeType { get; set; }
}

public interface ISubmissionRecord
{
    SubmissionRecordChangeType ChangeType { get; set; }
    SubmissionRecordType Type { get; }
    string ClientId { get; set; }
    DateOnly EnrollmentIntakeDate { get; set; }
    DateTime EffectiveDate { get; set; }
}

public interface ITracksChangeVector
{
    string ChangeVector { get; set; }
}

public interface IHasForm
{
    Form Form { get; set; }
}
