using System.Text.Json.Serialization;

namespace Garmelin.Models;

/// <summary>
/// Represents a submission record.
/// </summary>
public class SubmissionRecord<T> : ISubmissionRecord
{
    /// <summary>
    /// Initializes a new instance of a submission record.
    /// </summary>
    public SubmissionRecord()
    {
    }

    /// <summary>
    /// Initializes a new instance of a submission record.
    /// </summary>
    public SubmissionRecord(string clientId, DateOnly enrollmentIntakeDate, DateTime effectiveDate, SubmissionRecordChangeType changeType)
    {
        // Type is not set here. Its setter is protected, so only derived record classes can assign
        // it. Data is left at its default and must be set separately.
        ClientId = clientId;
        EnrollmentIntakeDate = enrollmentIntakeDate;
        EffectiveDate = effectiveDate;
        ChangeType = changeType;
    }

    /// <summary>
    /// Gets the change type.
    /// </summary>
    public virtual SubmissionRecordChangeType ChangeType { get; set; }

    /// <summary>
    /// Gets the type of record.
    /// </summary>
    public virtual SubmissionRecordType Type { get; protected set; }

    /// <summary>
    /// Gets or sets the client's id.
    /// </summary>
    public string ClientId { get; set; }

    /// <summary>
    /// Gets or sets the client's enrollment intake date.
    /// </summary>
    public DateOnly EnrollmentIntakeDate { get; set; }

    /// <summary>
    /// Gets or sets the effective date of the record.
    /// </summary>
    public DateTime EffectiveDate { get; set; }

    /// <summary>
    /// Gets or sets the data of the record.
    /// </summary>
    public T Data { get; set; }
}
