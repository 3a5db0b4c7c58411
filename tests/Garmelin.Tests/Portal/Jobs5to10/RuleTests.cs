/*
 * Checks four portal rules against the in-process API and its store. The claim search parameters
 * must survive a round trip through their query string, and Clear must reset them. An invoice
 * upload must check each row, count rows and service dates, and show a rejected invoice's errors
 * on the invoice page. An invoice row's CSV line must line up with its header, and the print page
 * must refuse a type it cannot print without calling the browser's print.
 */
using System.Net;
using System.Text.Json;
using System.Web;
using Bunit;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using GarmelinApi;
using Microsoft.VisualBasic.FileIO;
using Xunit;

namespace Garmelin.Tests.Portal.Jobs5to10;

// The rules P6, P7 and P9 rest on: the claim search's URL, the invoice import's row checks and counts, the result file, print's choice by type.
public class RuleTests : JobsContext
{
    /// <summary>
    /// The search string holds "&amp;" and "#", so it only comes back whole if ToString
    /// percent-encodes them; ParseQueryString decodes before comparing.
    /// </summary>
    [Fact]
    public void Claim_search_fields_reach_the_url_whole_and_reset_empties_them()
    {
        var parameters = new ClaimParameters
        {
            SearchString = "Smith & Sons #2", PaymentBatchId = "9001", StartDate = new(2026, 10, 1), EndDate = new(2026, 10, 15),
            BillingProviderId = "billingprovider-100", Take = 10, CurrentPage = 2
        };
        var query = HttpUtility.ParseQueryString(parameters.ToString());

        Assert.Equal(("Smith & Sons #2", "9001", "billingprovider-100", "10", "2"),
            (query["SearchString"], query["PaymentBatchId"], query["BillingProviderId"], query["Take"], query["CurrentPage"]));
        // The dates are compared after parsing, so the test holds whatever date format ToString
        // writes.
        Assert.Equal((new DateTime(2026, 10, 1), new DateTime(2026, 10, 15)), (DateTime.Parse(query["StartDate"]!), DateTime.Parse(query["EndDate"]!)));

        // After Clear, each filter key must still be present with an empty value ("" rather than
        // null) and CurrentPage goes back to 1; Take is not checked.
        parameters.Clear();
        query = HttpUtility.ParseQueryString(parameters.ToString());
        Assert.All(new[] { "SearchString", "PaymentBatchId", "StartDate", "EndDate", "BillingProviderId" }, key => Assert.Equal("", query[key]));
        Assert.Equal("1", query["CurrentPage"]);
    }

    [Fact]
    public async Task Invoice_rows_are_checked_against_the_store_counted_and_a_rejected_invoice_shows_its_errors()
    {
        SignIn(Dana);
        // Four rows cover one case each: a valid row, an unknown member, a member of another
        // billing provider and an unknown authorization. Their dates 11/2, 11/3, 10/28 and 11/20
        // give FirstDos 10/28 and LastDos 11/20, so errored rows count toward the date range too.
        var posted = await Upload(Invoice(
            Row("M1003", "A-50401", new(2026, 11, 2), 50),
            Row("M9999", "A-50401", new(2026, 11, 3), 50),
            Row("M2001", "A-60101", new(2026, 10, 28), 50),
            Row("M1001", "A-00000", new(2026, 11, 20), 50)), "December.xlsx");
        // A rejected invoice still answers OK: the rejection is stored on the invoice, not
        // returned as an HTTP error.
        Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        // A sheet with only ExternalMemberId and Units is refused as a whole with BadRequest, and
        // the message names the columns it lacks.
        var columns = await Upload(MiniExcelFile(new Dictionary<string, object> { ["ExternalMemberId"] = "M1003", ["Units"] = 4 }), "Visits.xlsx");
        Assert.Equal(HttpStatusCode.BadRequest, columns.StatusCode);
        Assert.StartsWith("Visits.xlsx is not an invoice: the columns MemberName, AuthorizationNumber, ProcedureCode", await columns.Content.ReadAsStringAsync());

        var stored = Store.All("ProviderInvoice").Single(i => Js.Str(i["name"]) == "December.xlsx").Deserialize<ProviderInvoice>(Js.Web)!;
        // Four rows with one success: RecordCount 4, SuccessCount 1, and with three rows errored
        // the invoice is stored as Rejected.
        Assert.Equal((ProviderInvoiceStatus.Rejected, 4, 1, new DateTime(2026, 10, 28), new DateTime(2026, 11, 20)),
            (stored.Status, stored.RecordCount, stored.SuccessCount, stored.FirstDos, stored.LastDos));
        // Errors are kept per row in upload order, and the valid row has a null message.
        Assert.Equal(new[] { null, "Member id M9999 not found.", "Member M2001 is not a member of Sunrise Home Care.", "Authorization number A-00000 not found." },
            stored.Records.Select(r => r.ErrorMessage));

        var cut = RenderApp("/invoice");
        // "3 records errored." is RecordCount minus SuccessCount, 4 − 1.
        cut.WaitForAssertion(() => Assert.Contains("3 records errored.", cut.Find(".col-md-9 tr.k-master-row.danger").TextContent));
        // Fire finds the row again if a render replaces it between the find and the click.
        Fire(() => cut.Find(".col-md-9 tr.k-master-row.danger"));
        cut.WaitForAssertion(() => Assert.Contains("This invoice was Rejected", cut.Find(".k-window h4").TextContent));
        // Column 11 of each dialog row holds the status, "ok" or "error", in upload order.
        Assert.Equal(new[] { "ok", "error", "error", "error" }, cut.FindAll(".k-window tr.k-master-row").Select(r => Cells(r).ElementAt(11)));
        Assert.Equal(3, cut.FindAll(".k-window tr.k-master-row.danger").Count);
    }

    [Fact]
    public void Result_file_lines_match_its_header_column_for_column()
    {
        // The member name holds a comma and the amount has a fraction, so the line only parses
        // right if fields are quoted and 62.5 survives formatting.
        var ok = Row("M1003", "A-50401", new(2026, 11, 2), 62.5m);
        (ok.MemberName, ok.Modifier1, ok.Success, ok.ClaimNumber) = ("Delgado, Rosa", "U1", true, "3001");
        var errored = Row("M9999", "A-50401", new(2026, 11, 3), 50);
        errored.ErrorMessage = "Member id M9999 not found.";
        var csv = string.Join("\n", ok.GetCsvHeader(), ok.ToCsvString(), errored.ToCsvString());

        // HasFieldsEnclosedInQuotes keeps "Delgado, Rosa" as one field rather than splitting it at
        // its comma.
        using var parser = new TextFieldParser(new StringReader(csv)) { TextFieldType = FieldType.Delimited, HasFieldsEnclosedInQuotes = true };
        parser.SetDelimiters(",");
        var header = parser.ReadFields()!;
        // Each line becomes a header-to-value map; Zip stops at the shorter side, so a short line
        // yields fewer entries than the header has columns.
        var lines = new[] { parser.ReadFields()!, parser.ReadFields()! }.Select(f => header.Zip(f).ToDictionary(p => p.First, p => p.Second)).ToList();

        Assert.All(lines, l => Assert.Equal(header.Length, l.Count));
        Assert.Equal(("M1003", "Delgado, Rosa", "U1", new DateTime(2026, 11, 2).ToString("MM/dd/yyyy"), 62.5m, "ok", "3001", ""),
            (lines[0]["MemberId"], lines[0]["Member_Name"], lines[0]["Modifier"], lines[0]["Date_of_Service"], decimal.Parse(lines[0]["BilledAmount"]), lines[0]["Status"], lines[0]["ClaimNumber"], lines[0]["ErrorMessage"]));
        // In the result file an errored row's Status reads "errored", while the invoice dialog
        // shows "error".
        Assert.Equal(("M9999", "errored", "Member id M9999 not found."), (lines[1]["MemberId"], lines[1]["Status"], lines[1]["ErrorMessage"]));
    }

    [Fact]
    public void Print_says_what_it_cannot_print_and_opens_no_print_dialog()
    {
        SignIn(Dana);
        // The enrollment type is one the print page cannot print.
        var cut = RenderApp("/print?Type=enrollment&Id=member-1001");

        cut.WaitForAssertion(() => Assert.Equal("Cannot print enrollment", cut.Find("div").TextContent.Trim()));
        // In loose mode bunit records every JS call, so an empty list means invokePrint was never
        // called.
        Assert.Empty(JSInterop.Invocations["invokePrint"]);
    }

    /// <summary>
    /// Writes one row with MiniExcel, whose header comes from the dictionary's keys, and returns
    /// the workbook's bytes for upload.
    /// </summary>
    private static byte[] MiniExcelFile(Dictionary<string, object> row)
    {
        using var file = new MemoryStream();
        MiniExcelLibs.MiniExcel.SaveAs(file, new[] { row });
        return file.ToArray();
    }
}
