using System.ComponentModel.DataAnnotations.Schema;
using System.Text.Json.Serialization;

namespace Garmelin.Models;

/// <summary>
/// Represents a submission.
/// </summary>
public class Submission : BaseEntity
{
    /// <summary>
    /// Gets or sets the provider provided agency code.
    /// </summary>
    public string AgentCode { get; set; }

    /// <summary>
    /// Gets or sets the date of transfer.
    /// </summary>
    public DateTime TransferDate { get; set; }

    /// <summary>
    /// Gets or sets whether this is a test submission.
    /// </summary>
    public bool Test { get; set; }

    /// <summary>
    /// Gets or sets the version of the file layout.
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    /// Gets or sets the sequential number of the transfer.
    /// </summary>
    public int BatchIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the number of records in the file.
    /// </summary>
    public int RecordCount { get; set; }

    /// <summary>
    /// Gets or sets the content of the submission.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// Gets or sets the submission type.
    /// </summary>
    public SubmissionType Type { get; set; }

    /// <summary>
    /// Gets or sets the submission status.
    /// </summary>
    public SubmissionStatus SubmissionStatus { get; set; }

    /// <summary>
    /// Gets or sets the submission return data.
    /// </summary>
    public SubmissionReturn Return { get; set; }

    /// <summary>
    /// Gets or sets a value whether client ids should be padded on the left with 0's to a length of 12.
    /// </summary>
    public bool PadClientId { get; set; }

    /// <summary>
    /// Gets or sets the submission records.
    /// </summary>
    [JsonIgnore]
    public List<ISubmissionRecord> SubmissionRecords { get; set; }
}
