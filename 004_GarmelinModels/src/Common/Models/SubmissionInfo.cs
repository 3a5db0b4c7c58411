namespace Garmelin.Models;

/// <summary>
/// Represents submission info
/// </summary>
public class SubmissionInfo
{
    /// <summary>
    /// Initializes a new instance of <see cref="SubmissionInfo"/>
    /// </summary>
    public SubmissionInfo()
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="SubmissionInfo"/>
    /// </summary>
    public SubmissionInfo(Submission submission)
    {
        // The submission must not be null. Only id, batch identifier and transfer date are copied,
        // not content, return data or records.
        Id = submission.Id;
        BatchIdentifier = submission.BatchIdentifier;
        TransferDate = submission.TransferDate;
    }

    /// <summary>
    /// Gets or sets the id of the submission
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the batch identifier of the submission
    /// </summary>
    public int BatchIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the transfer date of the submission
    /// </summary>
    public DateTime TransferDate { get; set; }
}
