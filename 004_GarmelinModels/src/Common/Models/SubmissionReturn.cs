using System.Text.Json.Serialization;

namespace Garmelin.Models;

/// <summary>
/// Represents a submission return.
/// </summary>
public class SubmissionReturn
{
    /// <summary>
    /// Gets or sets the date of transfer.
    /// </summary>
    public DateTime TransferDate { get; set; }

    /// <summary>
    /// Gets the batch identifier formatted. Right aligned with 0's for 3 places.
    /// </summary>
    [JsonIgnore]
    public string BatchIdentifierFormatted => BatchIdentifier.ToString().PadLeft(3, '0');

    /// <summary>
    /// Gets or sets the transfer file identifier.
    /// </summary>
    public int BatchIdentifier { get; set; }

    /// <summary>
    /// Gets or sets the return records list.
    /// </summary>
    public List<SubmissionReturnRecord> Records { get; set; }

    /// <summary>
    /// Gets or sets the content.
    /// </summary>
    public string Content { get; set; }

    /// <summary>
    /// Gets or sets the summary.
    /// </summary>
    public ResultSummary Summary { get; set; }

    /// <summary>
    /// Represents a summary of the processing results.
    /// </summary>
    public class ResultSummary
    {
        /// <summary>
        /// Gets or sets a count of records.
        /// </summary>
        public int RecordCount { get; set; }

        /// <summary>
        /// Gets or sets the number of errors associated with care setting records.
        /// </summary>
        public int CareSettingErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of care setting records that were accepted.
        /// </summary>
        public int CareSettingAcceptedCount { get; set; }

        /// <summary>
        /// Gets or sets the number of errors associated with Care Status records.
        /// </summary>
        public int CareStatusErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of care status records that were accepted.
        /// </summary>
        public int CareStatusAcceptedCount { get; set; }

        /// <summary>
        /// Gets or sets the number of errors associated with SW Assessment/Re-assessment records.
        /// </summary>
        public int SwAssessmentErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of SW Assessment/Re-assessment records that were accepted.
        /// </summary>
        public int SwAssessmentAcceptedCount { get; set; }

        /// <summary>
        /// Gets or sets the number of errors associated with RN Assessment/Re-assessment records.
        /// </summary>
        public int RnAssessmentErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of RN Assessment/Re-assessment records that were accepted.
        /// </summary>
        public int RnAssessmentAcceptedCount { get; set; }

        /// <summary>
        /// Gets or sets the number of errors associated with MD Assessment/Re-assessment records.
        /// </summary>
        public int MdAssessmentErrorCount { get; set; }

        /// <summary>
        /// Gets or sets the number of MD Assessment/Re-assessment records that were accepted.
        /// </summary>
        public int MdAssessmentAcceptedCount { get; set; }
    }
}
