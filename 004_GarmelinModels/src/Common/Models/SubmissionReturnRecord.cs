using System.Globalization;
using System.Text;
using System.Text.Json.Serialization;

using Garmelin.Common;

namespace Garmelin.Models;

/// <summary>
/// Represents a submission return record.
/// </summary>
public class SubmissionReturnRecord : IFixedWidthParsable
{
    /// <summary>
    /// Gets or sets the id of the result.
    /// </summary>
    [FixedWidth(0, 0)]
    public string RecordId { get; set; }

    /// <summary>
    /// Gets or sets the type code of the record.
    /// </summary>
    [FixedWidth(1, 1)]
    public string RecordTypeCode { get; set; }

    /// <summary>
    /// Gets or sets the agent code.
    /// </summary>
    [FixedWidth(2, 7)]
    public string UniqueAgentCode { get; set; }

    /// <summary>
    /// Gets or sets the client id.
    /// </summary>
    [FixedWidth(8, 18)]
    public string ClientId { get; set; }

    /// <summary>
    /// Gets or sets the record date.
    /// </summary>
    [FixedWidth(19, 26)]
    public string RecordDate { get; set; }

    /// <summary>
    /// Gets or sets the field index number.
    /// </summary>
    [FixedWidth(27, 31)]
    public string FieldIndexNumber { get; set; }

    /// <summary>
    /// Gets or sets the medication sequence number.
    /// </summary>
    [FixedWidth(32, 36)]
    public string MedicationSequenceNumber { get; set; }

    /// <summary>
    /// Gets or sets the error code.
    /// </summary>
    [FixedWidth(37, 42)]
    public string ErrorCode { get; set; }

    /// <summary>
    /// Determines if the record is valid.
    /// </summary>
    public bool IsValid() => true;

    /// <summary>
    /// Gets or sets the source id.
    /// </summary>
    public string SourceId { get; set; }

    /// <summary>
    /// Gets or sets the member id.
    /// </summary>
    public string MemberId { get; set; }

    /// <summary>
    /// Gets or sets the information about the error.
    /// </summary>
    public string ErrorInformation { get; set; }

    /// <summary>
    /// Gets the record date as a datetime.
    /// </summary>
    [JsonIgnore]
    public DateTime? ParsedRecordDate => DateTime.TryParseExact(RecordDate, "MMddyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : null;

    /// <summary>
    /// Gets the change type.
    /// </summary>
    [JsonIgnore]
    public SubmissionRecordChangeType? ChangeType
    {
        get
        {
            // Only record ids "A" and "D" map to a change type. Any other value, including null,
            // gives null.
            return RecordId switch
            {
                "A" => SubmissionRecordChangeType.Add,
                "D" => SubmissionRecordChangeType.Delete,
                _ => null,
            };
        }
    }

    /// <summary>
    /// Gets the record type.
    /// </summary>
    [JsonIgnore]
    public SubmissionRecordType? Type
    {
        get
        {
            // An unknown or null type code gives null. Here "A" means SW assessment, which differs
            // from "A" as a record id.
            return RecordTypeCode switch
            {
                "O" => SubmissionRecordType.Open,
                "P" => SubmissionRecordType.Program,
                "Z" => SubmissionRecordType.Close,
                "C" => SubmissionRecordType.CareSetting,
                "A" => SubmissionRecordType.SwAssessment,
                "R" => SubmissionRecordType.RnAssessment,
                "M" => SubmissionRecordType.Medication,
                _ => null
            };
        }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
        // Writes the fields back in FixedWidth order. With one-character id and type, the widths
        // are 1+1+6+11+8+5+5+6 = 43 characters, matching positions 0 to 42. Longer values are not
        // cut, so they shift later fields. A null padded field throws.
        var sb = new StringBuilder();
        sb.Append(RecordId)
            .Append(RecordTypeCode)
            .Append(UniqueAgentCode.PadRight(6))
            .Append(ClientId.PadRight(11));

        sb.Append(RecordDate.PadRight(8))
            .Append(FieldIndexNumber.PadRight(5))
            .Append(MedicationSequenceNumber.PadRight(5))
            .Append(ErrorCode.PadRight(6));                

        return sb.ToString();
    }
}
