/*
 * Drives portal pages P5 to P10 with bUnit after signing in, and checks what each page renders
 * against records read from the shared Store or against the bytes it hands to JS. The abstract
 * base supplies the helpers: Downloaded recovers a file the page passed to downloadFileFromStream,
 * Cells reads a grid row's trimmed cell texts, Invoice builds an .xlsx laid out like the template,
 * and Upload posts it through Http. Tests that change data edit Store or post files before SignIn
 * and RenderApp, so the page picks up the change when it first loads.
 */
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using AngleSharp.Dom;
using Bunit;
using Garmelin.Models;
using Garmelin.Services;
using GarmelinApi;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MiniExcelLibs;
using Telerik.Blazor.Components;
using Xunit;

namespace Garmelin.Tests.Portal.Jobs5to10;

// What P5–P10 need beyond PortalTestContext: downloads handed to JS, grid rows, invoices posted as TelerikUpload posts them.
public abstract class JobsContext : PortalTestContext
{
    /// <summary>The bytes handed to JS downloadFileFromStream under this file name.</summary>
    protected byte[] Downloaded(string fileName)
    {
        // Single fails when the name was handed to JS zero times or more than once, so each test
        // downloads a given file name only once.
        var reference = Eventually(() => JSInterop.Invocations["downloadFileFromStream"]
            .Where(i => (string)i.Arguments[0] == fileName).Select(i => (DotNetStreamReference)i.Arguments[1]).Single());
        using var copy = new MemoryStream();
        // Copying the stream into a MemoryStream turns it into a byte array, which Assert.Equal
        // can compare with the expected file bytes.
        reference.Stream.CopyTo(copy);
        return copy.ToArray();
    }

    /// <summary>
    /// A row's children are its cells; Trim strips the whitespace around cell text so comparisons
    /// use the bare values.
    /// </summary>
    protected static IEnumerable<string> Cells(IElement row) => row.Children.Select(c => c.TextContent.Trim());

    /// <summary>
    /// CallerFilePath fills me with this source file's path at compile time, so the relative climb
    /// to the app's wwwroot does not depend on the working directory.
    /// </summary>
    protected static string Template([CallerFilePath] string me = "") =>
        Path.Combine(Path.GetDirectoryName(me)!, "../../../../002_ProviderClientV2/wwwroot/files/ProviderInvoiceTemplate.xlsx");

    /// <summary>An .xlsx made from the template's header row, with these records' values in its columns.</summary>
    protected static byte[] Invoice(params ProviderInvoiceImportRecord[] records)
    {
        // Without a header flag, MiniExcel returns each row as a dictionary keyed by column
        // letter; the template's first row holds the column names, and its values are read in
        // column order.
        var columns = ((IDictionary<string, object>)MiniExcel.Query(Template()).First()).Values.Select(v => (string)v).ToList();
        // Each template column name must match a ProviderInvoiceImportRecord property; GetProperty
        // returns null for an unknown name, and the null-forgiving call then throws.
        var rows = records.Select(r => columns.ToDictionary(c => c, c => typeof(ProviderInvoiceImportRecord).GetProperty(c)!.GetValue(r))).ToList();
        using var file = new MemoryStream();
        // With printHeader the dictionary keys become the header row, so two records produce one
        // header row and two data rows in template column order.
        file.SaveAs(rows, printHeader: true);
        return file.ToArray();
    }

    /// <summary>POST ProviderInvoice as the Invoice page's upload sends it: the file as "files", and name, billingProviderId, status, note.</summary>
    protected Task<HttpResponseMessage> Upload(byte[] file, string fileName, string note = null) => Http.PostAsync("ProviderInvoice", new MultipartFormDataContent
    {
        { new ByteArrayContent(file), "files", fileName }, { new StringContent(fileName), "name" },
        { new StringContent("billingprovider-100"), "billingProviderId" }, { new StringContent("Submitted"), "status" }, { new StringContent(note ?? ""), "note" }
    });

    /// <summary>
    /// Every field is fixed except member, authorization, service date and billed amount, so a test
    /// can vary just the values it asserts on.
    /// </summary>
    protected static ProviderInvoiceImportRecord Row(string member, string auth, DateTime dos, decimal billed) => new()
    {
        ExternalMemberId = member, MemberName = "Rosa Delgado", AuthorizationNumber = auth, ProcedureCode = "T1019", Units = 4,
        DateOfService = dos, BilledAmount = billed, ProviderId = "provider-301", ProviderName = "Sunrise Home Care - Chicago", StandardizedRemarkCode = "A1", Pos = "12"
    };
}

// P5–P10 through the pages, signed in as Dana (Sunrise Home Care, every area), against the stand-in API in-process.
public class JobTests : JobsContext
{
    [Fact]
    public void P5_an_assessment_shows_its_type_member_date_and_answers_read_only()
    {
        SignIn(Dana);
        var cut = RenderApp("/assessmentDetail/assessment-701?origin=member");

        // WaitForAssertion retries until the page has loaded the assessment; the header link to
        // the member page carries the name followed by the member ID.
        cut.WaitForAssertion(() => Assert.Equal("Evelyn Harper (M1001)", cut.Find(".card-header a[href='memberDetail/member-1001']").TextContent));
        var fields = cut.FindAll(".card-body .container .col").Select(c => c.TextContent).ToList();
        Assert.Contains("Home Assessment", fields[0]);
        Assert.Contains("Evelyn Harper", fields[0]);
        Assert.Contains("12/3/2024", fields[1]);
        // The expected answers come from the stored form JSON, keyed by question text;
        // ToDictionary would throw if two questions shared a text.
        var answers = Store.Find("Assessment", "assessment-701")!["form"]!["sections"]!.AsArray()
            .SelectMany(s => s!["questions"]!.AsArray()).ToDictionary(q => Js.Str(q!["text"])!, q => Js.Str(q!["answer"]));
        // The selected button of the yes/no answer group shows the stored answer.
        Assert.Equal(answers["Does the member live alone?"], cut.Find("button.k-selected").TextContent.Trim());
        Assert.Equal(answers["Falls in the last 6 months"], cut.Find(".k-numerictextbox input").GetAttribute("value"));
        // Read-only is checked by requiring every answer button and input in the tab content to
        // carry the disabled attribute.
        Assert.All(cut.FindAll(".k-tabstrip-content .value button, .k-tabstrip-content .value input"), e => Assert.True(e.HasAttribute("disabled")));

        Fire(() => cut.FindAll("li.k-tabstrip-item").Single(t => t.TextContent.Contains("Daily Activities")));
        // A multi-choice answer is stored as choices joined by '^'; the labels of the checked
        // boxes must match those choices in the same order.
        cut.WaitForAssertion(() => Assert.Equal(answers["Needs help with"]!.Split('^'),
            cut.FindAll("input[type=checkbox]").Where(c => c.HasAttribute("checked")).Select(c => cut.Find($"label[for={c.Id}]").TextContent.Trim())));
        Assert.Contains(answers["Assessor notes"], cut.Find(".k-tabstrip-content").TextContent);
    }

    [Fact]
    public void P6_claims_are_searched_paged_and_opened_a_payment_filters_them_by_batch_and_downloads_its_eop()
    {
        // Eight more claims of Sunrise (copies of claim-3004, 10/20/2026) make a second page; claim-3005 gets an ambulance pick-up.
        for (var i = 1; i <= 8; i++)
        {
            // DeepClone is needed because a JsonNode can have only one parent, so the original
            // claim node cannot be put into Store a second time.
            var copy = Store.Find("Claim", "claim-3004")!.DeepClone().AsObject();
            // The 00 format gives two-digit suffixes, so the copies get ids claim-3601 to
            // claim-3608.
            copy["id"] = $"claim-36{i:00}";
            Store.Put("Claim", copy);
        }
        Store.Find("Claim", "claim-3005")!["ambulancePickupAddress"] = new JsonObject { ["address1"] = "845 W Belmont Ave", ["city"] = "Chicago", ["state"] = "IL", ["zip"] = "60657" };
        SignIn(Dana);
        var cut = RenderApp("/claim");
        List<string> Claims() => cut.FindAll(".col-md-8 tr.k-master-row").Select(r => Cells(r).First()).ToList();
        IElement Box(int i) => cut.FindAll(".col-md-8 .card-header input")[i];

        // The grid shows ten rows per page, and the eight copies push the total past ten.
        cut.WaitForAssertion(() => Assert.Equal(10, Claims().Count));
        // The pager total is the count of stored claims whose billing provider is the signed-in
        // user's provider.
        var ours = Store.All("Claim").Count(c => Js.Str(c["billingProvider"]!["id"]) == "billingprovider-100");
        Assert.Equal($"1 - 10 of {ours} items", cut.Find(".col-md-8 .k-pager-info").TextContent);
        Fire(() => cut.Find(".col-md-8 .k-pager-next"));
        // The second page holds the three lowest claim numbers, so the grid lists claims in
        // descending order by number.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "3003", "3002", "3001" }, Claims()));

        // Input followed by Change imitates typing and then committing the search box; the second
        // step is what applies the filter.
        Fire(() => Box(0), e => e.InputAsync(new() { Value = "Delgado" }));
        Fire(() => Box(0), e => e.ChangeAsync(new() { Value = "Delgado" }));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "3005", "3001" }, Claims()));
        Fire(() => cut.FindAll(".col-md-8 button").Single(b => b.TextContent == "Reset"));
        // After Reset, boxes 2 and 3 form a from/to date range for the claim filter.
        Fire(() => Box(2), e => e.ChangeAsync(new() { Value = "2026-10-01" }));
        Fire(() => Box(3), e => e.ChangeAsync(new() { Value = "2026-10-15" }));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "3005", "3003" }, Claims()));

        // Clicking a claim row opens a detail window whose tabs are checked one by one below.
        Fire(() => cut.FindAll(".col-md-8 tr.k-master-row")[0]);
        cut.WaitForAssertion(() => Assert.Contains("Rosa Delgado (M1003) [Institutional Claim #3005]", cut.Find(".k-window .card-header").TextContent));
        void Tab(string title, string shows)
        {
            Fire(() => cut.FindAll(".k-window li.k-tabstrip-item").Single(t => t.TextContent.Trim() == title));
            cut.WaitForAssertion(() => Assert.Contains(shows, cut.Find(".k-window .k-tabstrip-content").TextContent));
        }
        Tab("Services", "10/12/2026");
        Tab("Diagnoses", "I10");
        Tab("Providers", "Anita Shah");
        Tab("Dates/Codes", "331");
        Tab("Ambulance", "845 W Belmont Ave");
        Fire(() => cut.Find(".k-window button[title=Close]"));
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll(".k-window")));

        var payments = cut.FindAll(".col-md-4 tr.k-master-row");
        // The first four characters of a payment row's first cell are the batch number.
        Assert.Equal(new[] { "9002", "9001" }, payments.Select(r => Cells(r).First()[..4]));
        Fire(() => cut.FindAll(".col-md-4 tr.k-master-row")[1]);
        // Selecting a payment narrows the claims to that batch and writes the batch number into
        // search box 1.
        cut.WaitForAssertion(() => Assert.Equal(new[] { "3002", "3001" }, Claims()));
        Assert.Equal("9001", Box(1).GetAttribute("value"));

        Fire(() => cut.FindAll(".col-md-4 tr.k-master-row")[1].QuerySelector("button[title='Download EOP']"));
        // The four-byte %PDF signature confirms that a PDF was produced, without parsing it.
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Downloaded("eop-Sunrise Home Care-9101.pdf"), 0, 4));
    }

    [Fact]
    public async Task P7_an_imported_invoice_is_listed_with_its_counts_its_rows_and_its_result_file_and_a_file_that_is_no_invoice_is_refused()
    {
        SignIn(Dana);
        // Two rows for the same member and authorization, billed 50 and 62.5, sum to the 112.50
        // total expected in the grid.
        var file = Invoice(Row("M1003", "A-50401", new(2026, 11, 2), 50), Row("M1003", "A-50401", new(2026, 11, 9), 62.5m));
        var posted = await Upload(file, "November.xlsx", "November visits");
        Assert.Equal(HttpStatusCode.OK, posted.StatusCode);
        // The name ends in .xlsx but the content is plain text, so the refusal comes from reading
        // the file, not from its extension.
        var bad = await Upload(Encoding.UTF8.GetBytes("not a spreadsheet"), "November.csv.xlsx");
        Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
        Assert.StartsWith("November.csv.xlsx could not be read as an .xlsx invoice", await bad.Content.ReadAsStringAsync());

        var cut = RenderApp("/invoice");
        Assert.Equal("/files/ProviderInvoiceTemplate.xlsx", cut.Find("a[href$='.xlsx']").GetAttribute("href"));
        cut.WaitForAssertion(() => Assert.Equal(2, cut.FindAll(".col-md-9 tr.k-master-row").Count));
        var stored = Store.All("ProviderInvoice").Single(i => Js.Str(i["name"]) == "November.xlsx");
        var row = cut.FindAll(".col-md-9 tr.k-master-row")[0];
        Assert.Equal(Js.ShortId(Js.Str(stored["id"])!), Cells(row).ElementAt(1));
        // Split with a null separator splits on any whitespace, which collapses the line breaks
        // and indentation inside the status cell into single spaces.
        Assert.Equal("Accepted 2 records succeeded.", string.Join(" ", Cells(row).ElementAt(2).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)));
        // Cells four to eight hold the record count, the service date range, the total in the
        // current culture's currency, the file name and the note; ToShortDateString also follows
        // the current culture.
        Assert.Equal(new[] { "2", $"{new DateTime(2026, 11, 2).ToShortDateString()} - {new DateTime(2026, 11, 9).ToShortDateString()}", $"{112.50m:c}", "November.xlsx", "November visits" }, Cells(row).Skip(3).Take(5));

        Fire(() => cut.Find(".col-md-9 tr.k-master-row button[title='Download original file']"));
        Assert.Equal(file, Downloaded("November.xlsx"));
        Fire(() => cut.FindAll(".col-md-3 tr.k-master-row").Single(r => Cells(r).First() == "9001"));
        Assert.StartsWith("%PDF", Encoding.ASCII.GetString(Downloaded("paymentbatch-9001.pdf"), 0, 4));

        Fire(() => cut.FindAll(".col-md-9 tr.k-master-row")[0]);
        cut.WaitForAssertion(() => Assert.Contains("This invoice was Accepted.", cut.Find(".k-window").TextContent));
        var window = cut.Find(".k-window");
        // The seventh cell of each result row is the date of service, written with two-digit month
        // and day.
        Assert.Equal(new[] { "11/02/2026", "11/09/2026" }, window.QuerySelectorAll("tr.k-master-row").Select(r => Cells(r).ElementAt(6)));
        Assert.All(window.QuerySelectorAll("tr.k-master-row"), r => Assert.Equal(new[] { "M1003", "Rosa Delgado", "A-50401", "T1019" }, Cells(r).Take(4)));
        Fire(() => cut.Find(".k-window button[title=Download]"));
        // The expected CSV is rebuilt from the stored records, with the header taken from the
        // first record and CRLF after every line, the last one included.
        var records = stored["records"]!.AsArray().Select(r => r.Deserialize<ProviderInvoiceImportRecord>(Js.Web)!).ToList();
        var csv = string.Join("\r\n", records.Select(r => r.ToCsvString()).Prepend(records[0].GetCsvHeader())) + "\r\n";
        Assert.Equal(csv, Encoding.UTF8.GetString(Downloaded("ProviderInvoice-result.csv")));
    }

    [Fact]
    public void P8_the_billing_providers_documents_are_filtered_by_type_a_pdf_is_viewed_and_another_type_downloaded()
    {
        SignIn(Dana);
        var cut = RenderApp("/document");
        // The names are sorted so the assertions do not depend on the grid's row order.
        List<string> Names() => cut.FindAll("tr.k-master-row").Select(r => Cells(r).ElementAt(1)).Order().ToList();

        cut.WaitForAssertion(() => Assert.Equal(new[] { "Certificate of Insurance.pdf", "Rate Sheet 2026.csv" }, Names()));
        Fire(() => cut.Find(".k-dropdownlist button"));
        Assert.Equal(new[] { "Any Type", "Insurance Certificate", "Rate Sheet" }, cut.FindAll(".k-list-ul li").Select(l => l.TextContent.Trim()));
        Fire(() => cut.FindAll(".k-list-ul li").Single(l => l.TextContent.Trim() == "Insurance Certificate"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Certificate of Insurance.pdf" }, Names()));

        Fire(() => cut.Find("tr.k-master-row button[title='View Document']"));
        // The PDF viewer is given exactly the stored bytes of the document.
        cut.WaitForAssertion(() => Assert.Equal(Store.File("document-1201"), cut.FindComponent<TelerikPdfViewer>().Instance.Data));
        Assert.Contains("View Document", cut.Find(".k-window-title").TextContent);

        // The window's action button closes the viewer before the filter is changed.
        Fire(() => cut.Find(".k-window .k-window-action"));
        Fire(() => cut.Find(".k-dropdownlist button"));
        Fire(() => cut.FindAll(".k-list-ul li").Single(l => l.TextContent.Trim() == "Rate Sheet"));
        cut.WaitForAssertion(() => Assert.Equal(new[] { "Rate Sheet 2026.csv" }, Names()));
        Fire(() => cut.Find("tr.k-master-row button[title='View Document']"));
        // A non-PDF document is downloaded rather than viewed, so no PDF viewer appears.
        Assert.Equal(Store.File("document-1202"), Downloaded("Rate Sheet 2026.csv"));
        Assert.Empty(cut.FindComponents<TelerikPdfViewer>());
    }

    [Fact]
    public async Task P8_a_just_uploaded_state_license_is_viewed_with_its_type()
    {
        SignIn(Dana);
        var pdf = Store.File("document-1201");
        // As ProviderDocumentUpload posts it: the State License type its dropdown offers.
        (await Http.PostAsync("Document", new MultipartFormDataContent
        {
            { new ByteArrayContent(pdf), "files", "License.pdf" }, { new StringContent("License.pdf"), "name" }, { new StringContent("billingprovider-100"), "ownerId" },
            { new StringContent("doctype-4"), "typeId" }, { new StringContent("Approved"), "status" }
        })).EnsureSuccessStatusCode();
        // The page is rendered after the post so that the new document is in its first load.
        var cut = RenderApp("/document");

        Fire(() => cut.FindAll("tr.k-master-row").Single(r => r.TextContent.Contains("License.pdf")).QuerySelector("button[title='View Document']"));
        cut.WaitForAssertion(() => Assert.Equal(pdf, cut.FindComponent<TelerikPdfViewer>().Instance.Data));
        // The dialog resolves the posted typeId to the name of its document type.
        Assert.Equal("State License", cut.FindComponent<Garmelin.Components.DocumentViewDialog>().Instance.DocType.Name);
    }

    [Theory]
    [InlineData("careplan", "careplan-801", "Evelyn wants to keep living safely in her own home.")]
    [InlineData("assessment", "assessment-701", "Home Assessment Assessment for Evelyn Harper")]
    [InlineData("serviceauthorization", "serviceauthorization-501", "A-50101")]
    [InlineData("categoryauthorization", "authorization-301", "P-30101")]
    [InlineData("careplanreview", "careplan-801", "Caregiver has one free weekend a month")]
    public void P9_each_printable_renders_in_a_new_tab_and_opens_the_print_dialog(string type, string id, string shown)
    {
        SignIn(Dana);
        // As CarePlanReviewDialog and the grids open it: blazorOpen on a fresh app, the review by its date.
        var cut = RenderApp($"/print?Type={type}&Id={id}" + (type == "careplanreview" ? $"&Date={new DateTime(2026, 6, 3)}" : ""));

        // The print page calls invokePrint exactly once, with true as its first argument.
        Assert.Equal(true, Eventually(() => JSInterop.Invocations["invokePrint"].Single()).Arguments[0]);
        Assert.Contains(shown, cut.Markup);
        // The absence of a nav element shows the print page renders without the app's navigation.
        Assert.Empty(cut.FindAll("nav"));
    }

    [Fact]
    public void P9_a_service_authorization_that_is_not_found_leaves_the_print_tab_empty()
    {
        SignIn(Dana);
        var cut = RenderApp("/print?Type=serviceauthorization&Id=serviceauthorization-599");

        // An unknown id produces an error notification instead of a printout.
        cut.WaitForAssertion(() => Assert.Contains(Services.GetService<NotificationService>()!.Messages, m => m.ThemeColor == "error"));
        Assert.Empty(JSInterop.Invocations["invokePrint"]);
        Assert.Empty(cut.FindAll(".card"));
    }

    [Fact]
    public void P9_the_printed_home_address_is_not_the_mailing_address_listed_before_it()
    {
        // Inserting a type-2 address at index 0 means the page cannot simply take the first
        // address in the list.
        Store.Find("Member", "member-1001")!["addresses"]!.AsArray().Insert(0, JsonNode.Parse(
            """{"type":2,"effectiveDate":"2021-01-01T00:00:00","effectiveDateStatus":2,"address1":"PO Box 14","city":"Chicago","state":"IL","zip":"60601"}"""));
        SignIn(Dana);
        var cut = RenderApp("/print?Type=serviceauthorization&Id=serviceauthorization-501");

        Eventually(() => JSInterop.Invocations["invokePrint"].Single());
        Assert.Contains("2217 N Kedzie Ave", cut.Markup);
        Assert.DoesNotContain("PO Box 14", cut.Markup);
    }

    [Fact]
    public void P10_help_lists_the_help_documents_downloads_one_and_shows_the_support_contacts_of_the_settings()
    {
        SignIn(Dana);
        var cut = RenderApp("/help");
        // Single requires exactly one settings record, whose configuration supplies the support
        // contacts.
        var configuration = Store.All("SystemSettings").Single()["configuration"]!;

        // Each help row has a single cell, and the rows appear in the same order as the stored
        // documents.
        cut.WaitForAssertion(() => Assert.Equal(Store.All("SystemDocument").Select(d => Js.Str(d["name"])), cut.FindAll("tr.k-master-row").Select(r => Cells(r).Single())));
        // The second card body holds the support contacts: child 0 is the name and child 2 the
        // phone line.
        var support = cut.FindAll(".card-body")[1];
        Assert.Equal(Js.Str(configuration["supportName"]), support.Children[0].TextContent);
        Assert.Equal("mailto:" + Js.Str(configuration["supportEmail"]), support.QuerySelector("a[href^=mailto]")!.GetAttribute("href"));
        Assert.Equal("Phone Number: " + Js.Str(configuration["supportPhoneNumber"]), support.Children[2].TextContent);

        // Clicking a help row downloads its file directly, without opening a dialog.
        Fire(() => cut.FindAll("tr.k-master-row")[0]);
        Assert.Equal(Store.File("systemdocument-1"), Downloaded("Provider Portal Guide.pdf"));
    }
}
