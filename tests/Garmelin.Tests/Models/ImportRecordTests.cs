/*
 * Checks the record classes behind import and return files. FileHelpers reads a claim-history CSV
 * and a provider CSV into records, and a currency converter parses invoice amounts. A fixed-width
 * return record is written to a line, and its codes are parsed back. The claim-history header and
 * row are built by reflection from the record's properties that lack FieldHidden, so they follow
 * the order those properties are declared in.
 */
using System.Reflection;
using FileHelpers;
using Garmelin.Common;
using Garmelin.Models;
using Garmelin.Models.FileModels;
using Xunit;

namespace Garmelin.Tests.Models;

// Import and return files: how their lines are read into records and written back.
public class ImportRecordTests
{
    [Fact]
    public void Claim_history_rows_are_read_after_the_header_with_quotes_and_dates()
    {
        // Column names are the properties without FieldHidden, in reflection order. The test
        // relies on that order matching the field order FileHelpers reads.
        var fields = typeof(ClaimHistoryImportRecord).GetProperties()
            .Where(p => p.GetCustomAttribute<FieldHiddenAttribute>() == null).Select(p => p.Name).ToList();
        // The comma inside the claim number checks quoting, and dates are written month/day/year.
        // The three empty dates should read back as null. Any other column holds its own name, so
        // ProcedureCode reads back as "ProcedureCode".
        string Value(string name) => name switch
        {
            "ExternalClaimNumber" => "CLM, 1", "Sequence" => "2", "FromDate" => "3/5/2024", "ToDate" => "3/6/2024",
            "ReceivedDate" => "12/31/2024", "BilledAmount" => "125.50", "PaidAmount" => "100", "Units" => "4",
            "CheckDate" or "AdmissionDate" or "DischargeDate" => "", _ => name
        };
        // Every value is wrapped in double quotes, empty ones included, giving one header line and
        // one data line.
        var file = string.Join(",", fields) + "\n" + string.Join(",", fields.Select(f => $"\"{Value(f)}\""));

        // Assert.Single fails unless one record comes back, so the header line has to be skipped
        // rather than parsed as data.
        var record = Assert.Single(new FileHelperEngine<ClaimHistoryImportRecord>().ReadString(file));

        Assert.Equal(("CLM, 1", 2, new DateTime(2024, 3, 5), new DateTime(2024, 12, 31)), (record.ExternalClaimNumber, record.Sequence, record.FromDate, record.ReceivedDate));
        // Units becomes a float and BilledAmount a decimal, while the quoted empty CheckDate
        // becomes null rather than failing to parse.
        Assert.Equal((125.50m, 4f, "ProcedureCode", (DateTime?)null), (record.BilledAmount, record.Units, record.ProcedureCode, record.CheckDate));
    }

    [Fact]
    public void Provider_rows_skip_the_caption_line_and_unquote_names()
    {
        // The first line is a caption of column titles, and the name holding a comma is quoted.
        // Getting a single record back shows the caption was skipped.
        const string file = "Provider Name,Provider ID,TIN,NPI,First,Last,Email,Phone,MPI,Location,Address 1,Address 2,City,State,Zip\n" +
                            "\"Acme, Home Care\",P1,123456789,1234567890,Al,Bo,a@b.c,5551234567,M1,L1,\"1 Main St\",\"\",\"Lansing\",MI,48933";

        var record = Assert.Single(new FileHelperEngine<HhaxProviderRecord>().ReadString(file));

        Assert.Equal(("Acme, Home Care", "1234567890", "Lansing", "48933"), (record.ProviderName, record.NPI, record.ProviderAddressCity, record.ProviderAddressZip));
    }

    [Theory]
    [InlineData("$1,234.50", 1234.50)]
    [InlineData("-$5.00", -5)]
    [InlineData("17", 17)]
    public void Invoice_amounts_read_currency_text(string text, decimal amount)
    {
        // The cases are a dollar sign with a thousands separator, a minus before the dollar sign,
        // and a bare integer.
        Assert.Equal(amount, new CurrencyConverter().StringToField(text));
    }

    [Fact]
    public void Return_records_write_each_field_at_its_fixed_width_place_and_read_its_codes()
    {
        // RecordDate is MMddyyyy text, so 03052024 reads back below as 5 March 2024.
        var record = new SubmissionReturnRecord
        {
            RecordId = "A", RecordTypeCode = "O", UniqueAgentCode = "AG1", ClientId = "123",
            RecordDate = "03052024", FieldIndexNumber = "7", MedicationSequenceNumber = "2", ErrorCode = "E1"
        };

        var line = record.ToString();

        // Each FixedWidth attribute's Start and End are both inclusive, so a slice is End - Start
        // + 1 long. Pad spaces are trimmed before comparing.
        foreach (var property in typeof(SubmissionReturnRecord).GetProperties())
        {
            var place = property.GetCustomAttribute<FixedWidthAttribute>();
            if (place == null) continue;
            Assert.Equal((string)property.GetValue(record), line.Substring(place.Start, place.End - place.Start + 1).TrimEnd());
        }
        // The written line is padded to 43 characters even though these values are short.
        Assert.Equal(43, line.Length);
        // The letter codes read back as ChangeType Add and Type Open, and the date text reads back
        // as 5 March 2024.
        Assert.Equal((SubmissionRecordChangeType.Add, SubmissionRecordType.Open, new DateTime(2024, 3, 5)), (record.ChangeType, record.Type, record.ParsedRecordDate));
    }
}
