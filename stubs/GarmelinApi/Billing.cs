// Stands in for the Garmelin API server: claims, billing-provider payments and their EOP PDFs, provider invoices
// (the .xlsx import, its result file) for the portal's /claim and /invoice pages.
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Garmelin.Common.Extensions;
using Garmelin.Models;
using MiniExcelLibs;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;
using ClaimSearchModel = Garmelin.Models.ViewModels.ClaimSearchModel;

namespace GarmelinApi;

public partial class Api
{
    // PDFsharp needs fonts: the failsafe resolver falls back to the Segoe WP fonts PDFsharp ships.
    static Api() => GlobalFontSettings.FontResolver ??= new PdfSharp.Snippets.Font.FailsafeFontResolver();

    /// <summary>The template's columns (ProviderInvoiceImportRecord's, less the import's own Success, ErrorMessage, ClaimNumber).</summary>
    static readonly string[] InvoiceColumns = ["ExternalMemberId", "MemberName", "AuthorizationNumber", "ProcedureCode", "Modifier1", "Units",
        "DateOfService", "BilledAmount", "ProviderId", "ProviderName", "StandardizedRemarkCode", "Pos"];

    static bool BatchIs(JsonObject claim, string field, string? batchId) => string.IsNullOrEmpty(batchId) || Js.SameId(Js.Str(claim[field]), batchId);

    static JsonObject ClaimSearch(JsonObject claim) => Js.Obj(new ClaimSearchModel(claim.Deserialize<Claim>(Js.Web)!));

    IEnumerable<JsonObject> Payments(string? billingProviderId) =>
        store.All("BillingProviderPayment").Where(p => Js.SameId(Js.Str(Js.Path(p, "billingProvider.id")), billingProviderId));

    /// <summary>POST ProviderInvoice, multipart: the .xlsx and name, billingProviderId, status, note. Each row is checked against the store;
    /// the invoice is Accepted when every row passed, else Rejected. A file that is no invoice is refused with the reason as text.</summary>
    async Task<IResult> ImportInvoice(HttpContext ctx)
    {
        var form = await ctx.Request.ReadFormAsync();
        if (form.Files.FirstOrDefault() is not { } file) return Results.Text("No file was sent.", statusCode: 400);
        if (store.Find("BillingProvider", form["billingProviderId"]) is not { } bp) return Results.Text("Unknown billing provider.", statusCode: 400);
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        List<ProviderInvoiceImportRecord> rows;
        try
        {
            buffer.Position = 0;
            var header = (MiniExcel.Query(buffer, excelType: ExcelType.XLSX).FirstOrDefault() as IDictionary<string, object>)?.Values.Select(v => v?.ToString()) ?? [];
            var missing = InvoiceColumns.Except(header).ToList();
            if (missing.Count > 0)
                return Results.Text($"{file.FileName} is not an invoice: the columns {string.Join(", ", missing)} of the template are missing.", statusCode: 400);
            buffer.Position = 0;
            rows = MiniExcel.Query<ProviderInvoiceImportRecord>(buffer, excelType: ExcelType.XLSX)
                .Where(r => !string.IsNullOrWhiteSpace(r.ExternalMemberId + r.AuthorizationNumber + r.ProcedureCode)).ToList();
        }
        catch (Exception e) { return Results.Text($"{file.FileName} could not be read as an .xlsx invoice: {e.Message}", statusCode: 400); }
        if (rows.Count == 0) return Results.Text($"{file.FileName} has no invoice rows.", statusCode: 400);

        var (bpId, bpName) = (Js.Str(bp["id"])!, Js.Str(bp["name"]));
        var linked = MembersOf(bpId);
        var authNumbers = store.All("ServiceAuthorization").Concat(store.All("Authorization")).Select(a => Js.Str(a["authorizationNumber"])).ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var r in rows)
        {
            var member = store.All("Member").FirstOrDefault(m => string.Equals(Js.Str(m["externalMemberId"]), r.ExternalMemberId?.Trim(), StringComparison.OrdinalIgnoreCase));
            var errors = new List<string>();
            if (member == null) errors.Add($"Member id {r.ExternalMemberId} not found.");
            else if (!linked.Contains(Js.Str(member["id"])!)) errors.Add($"Member {r.ExternalMemberId} is not a member of {bpName}.");
            if (!authNumbers.Contains(r.AuthorizationNumber?.Trim() ?? "")) errors.Add($"Authorization number {r.AuthorizationNumber} not found.");
            (r.Success, r.ErrorMessage) = (errors.Count == 0, errors.Count == 0 ? null : string.Join(" ", errors));
        }
        var invoice = new ProviderInvoice
        {
            Name = form["name"].ToString() is { Length: > 0 } name && name != "null" ? name : file.FileName, Note = form["note"].ToString() is { Length: > 0 } note && note != "null" ? note : null,
            BillingProvider = new BillingProviderInfo { Id = bpId, Name = bpName }, Records = rows, RecordCount = rows.Count, SuccessCount = rows.Count(r => r.Success),
            Status = rows.All(r => r.Success) ? ProviderInvoiceStatus.Accepted : ProviderInvoiceStatus.Rejected,
            FirstDos = rows.Min(r => r.DateOfService), LastDos = rows.Max(r => r.DateOfService), CreatedByUserName = Caller(ctx)
        };
        return Ok(null, store.Put("ProviderInvoice", Js.Obj(invoice), buffer.ToArray()));
    }

    /// <summary>The invoice's records as CSV: GetCsvHeader, then each record's ToCsvString.</summary>
    IResult ResultFile(string id)
    {
        if (store.Find("ProviderInvoice", id)?["records"] is not JsonArray records) return Results.NotFound();
        var rows = records.Deserialize<List<ProviderInvoiceImportRecord>>(Js.Web)!;
        var csv = string.Join("\r\n", rows.Select(r => r.ToCsvString()).Prepend(new ProviderInvoiceImportRecord().GetCsvHeader())) + "\r\n";
        return Results.File(Encoding.UTF8.GetBytes(csv), "text/csv", "ProviderInvoice-result.csv");
    }

    /// <summary>An explanation of payment, one page (or more) per payment: payer, billing provider, the payment, and its claims' service lines.</summary>
    IResult Eop(List<JsonObject> payments)
    {
        if (payments.Count == 0) return Results.NotFound();
        static string Money(decimal v) => "$" + v.ToString("N2", CultureInfo.InvariantCulture);
        var settings = Settings();
        var eopCodes = (Js.Path(settings, "eopMessageCodes") as JsonArray ?? []).ToDictionary(c => Js.Str(c?["code"]) ?? "", c => Js.Str(c?["description"]));
        var (font, bold, title) = (new XFont("Arial", 8), new XFont("Arial", 8, XFontStyleEx.Bold), new XFont("Arial", 14, XFontStyleEx.Bold));
        using var pdf = new PdfDocument();
        XGraphics? g = null;
        double y = 0;
        void Row(XFont f, params (double X, string? Text)[] cells)
        {
            if (g == null || y > 790) { g?.Dispose(); g = XGraphics.FromPdfPage(pdf.AddPage()); y = 50; }
            foreach (var (x, text) in cells) g.DrawString(text ?? "", f, XBrushes.Black, x, y);
            y += f.Size * 1.7;
        }
        foreach (var p in payments.Select(p => p.Deserialize<BillingProviderPayment>(Js.Web)!))
        {
            g?.Dispose();
            g = null;
            var bp = store.Find("BillingProvider", p.BillingProvider?.Id);
            Row(title, (40, Js.Str(Js.Path(settings, "configuration.payerName"))), (360, "Explanation of Payment"));
            Row(bold, (40, Js.Str(bp?["name"]) ?? p.BillingProvider?.Name), (360, $"NPI {Js.Str(bp?["npi"])}   TIN {Js.Str(bp?["taxId"])}"));
            Row(font, (40, string.Join(", ", new[] { "address1", "city", "state", "zip" }.Select(k => Js.Str(Js.Path(bp, "address." + k))).Where(s => !string.IsNullOrEmpty(s)))));
            y += 8;
            Row(font, (40, $"Payment batch {p.PaymentBatchId.ToShortId()} ({p.Status})"), (200, $"{p.PaymentType} #{p.ReferenceNumber}"), (360, $"Date {p.CreatedDate:MM/dd/yyyy}"));
            Row(bold, (40, $"Amount paid {Money(p.Payment)}"), (200, $"{p.ClaimIds.Count} claims"),
                (360, p.ProviderInvoiceIds.Count > 0 ? "Invoices " + string.Join(", ", p.ProviderInvoiceIds.Select(i => i.ToShortId())) : ""));
            y += 8;
            (double X, string? Text)[] Line(params string?[] texts) => texts.Select((t, i) => (new[] { 40, 85, 190, 290, 360, 400, 455, 510 }[i] + 0.0, t)).ToArray();
            Row(bold, Line("Claim", "Member", "Service dates", "Code", "Units", "Billed", "Paid", "EOP"));
            var claims = p.ClaimIds.Select(id => store.Find("Claim", id)?.Deserialize<Claim>(Js.Web)).OfType<Claim>().ToList();
            foreach (var c in claims)
                foreach (var s in c.Services)
                    Row(font, Line(c.IdShort, $"{c.MemberLastName}, {c.MemberFirstName}", s.FromDate == s.ToDate ? $"{s.FromDate:MM/dd/yyyy}" : $"{s.FromDate:MM/dd/yyyy} - {s.ToDate:MM/dd/yyyy}",
                        string.Join(" ", new[] { s.Code, s.Modifier1 }.Where(m => !string.IsNullOrEmpty(m))), s.Units.ToString(CultureInfo.InvariantCulture), Money(s.Charges), Money(s.PlanPaid ?? 0),
                        string.Join(" ", s.EopMessageCodes)));
            var services = claims.SelectMany(c => c.Services).ToList();
            Row(bold, Line("Total", "", "", "", services.Sum(s => s.Units).ToString(CultureInfo.InvariantCulture), Money(services.Sum(s => s.Charges)), Money(services.Sum(s => s.PlanPaid ?? 0)), ""));
            var used = services.SelectMany(s => s.EopMessageCodes).Concat(claims.SelectMany(c => c.EopMessageCodes)).Distinct().ToList();
            if (used.Count > 0) { y += 8; Row(bold, (40, "EOP codes")); }
            foreach (var code in used) Row(font, (40, code), (85, eopCodes.GetValueOrDefault(code)));
        }
        g?.Dispose();
        using var output = new MemoryStream();
        pdf.Save(output);
        var batch = payments[0]["paymentBatchId"] is { } b ? Js.ShortId(Js.Str(b)!) : "";
        return Results.File(output.ToArray(), "application/pdf", $"eop-{batch}.pdf");
    }
}
