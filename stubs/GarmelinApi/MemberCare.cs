// Stands in for the Garmelin API server: named handlers of the member care components that the generic store cannot answer
// (assessment search models by member, current tasks, note creator/amend, member lists and checks, CMS RPC rule, ER backup plan PDF).
using System.Globalization;
using System.Text.Json.Nodes;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace GarmelinApi;

public partial class Api
{
    /// <summary>The answer when the key is one of these actions, else null.</summary>
    async Task<IResult?> MemberCare(HttpContext ctx, string key, string? id, IQueryCollection q)
    {
        switch (key)
        {
            case "get assessment/{id}/bymember" when id == "AssessmentSearchModel": return List("Assessment", store.All("Assessment"), q);
            case "get usertask/current":
                return Ok(Arr(store.All("UserTask").Where(t => Js.SameId(Js.Str(Js.Path(t, "memberInfo.id")), q["memberId"]) && t["completedDate"] is null && t["voidedDate"] is null)
                    .Select(t => new JsonObject { ["id"] = Js.Str(t["id"]), ["taskType"] = t["taskType"]?.DeepClone(), ["dueDate"] = t["dueDate"]?.DeepClone(), ["assignedTo"] = t["assignedToUserInfo"]?.DeepClone() })));
            case "put note" or "put note/amend":
                if (JsonNode.Parse(await new StreamReader(ctx.Request.Body).ReadToEndAsync()) is not JsonObject note) return Fail("A note was expected.");
                var user = AppUserInfo(Caller(ctx));
                if (key.EndsWith("amend"))
                {
                    // The original is voided; the amended note is saved separately.
                    if (store.Find("Note", Js.Str(note["id"])) is { } original)
                        lock (store.Sync) { (original["voidDate"], original["voider"]) = (DateTime.UtcNow, user?.DeepClone()); }
                    foreach (var k in new[] { "id", "createdDate", "updatedDate" }) note.Remove(k);
                }
                if (note["creator"] is null) note["creator"] = user?.DeepClone();
                return Ok(null, store.Put("Note", note));
            case "get member/racelist": return Ok(Arr(store.All("Race")));
            case "get member/ethnicitylist": return Ok(Arr(store.All("Ethnicity")));
            case "get member/disenrollmentreasonlist": return Ok(Arr(store.All("DisenrollmentReason")));
            case "get member/champseligibility": return Ok(Arr(store.Filter("ChampsEligibility", store.All("ChampsEligibility"), q)));
            case "get member/getmemberpartdid": return Ok(Js.Path(store.Find("Member", q["memberId"]), "medicare.partD_Id")?.DeepClone());
            case "get member/emailduplicate":
                var other = store.All("Member").FirstOrDefault(m => !Js.SameId(Js.Str(m["id"]), q["memberId"])
                    && string.Equals(Js.Str(m["email"]), q["email"], StringComparison.OrdinalIgnoreCase));
                return Ok(new JsonObject { ["successful"] = other == null, ["message"] = other == null ? null : $"The email is already used by {FullName(other)}." });
            case "get enrollment/rpcrequired":
                // CMS takes current and future months; an earlier enrollment month needs a retroactive processing request.
                var date = DateTime.TryParse(q["enrollmentDate"], CultureInfo.CurrentCulture, out var d) ? d : DateTime.Today;
                return Ok(new JsonObject { ["effectiveDate"] = date, ["rpcRequired"] = date < new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1) });
            case "get member/{id}/generatedocument" when q["type"] == "EmergencyBackupPlan":
                return store.Find("Member", id) is { } member ? BackupPlanPdf(member) : Results.NotFound();
        }
        return null;
    }

    JsonObject? AppUserInfo(string? email) => store.ByEmail("AppUser", email) is { } u
        ? new JsonObject { ["id"] = Js.Str(u["id"]), ["firstName"] = Js.Str(u["firstName"]), ["lastName"] = Js.Str(u["lastName"]), ["email"] = Js.Str(u["email"]), ["specialty"] = Js.Str(u["specialty"]) }
        : null;

    /// <summary>The member's emergency backup plan as a PDF: the plan's answers (BackupPlan of the member) and the emergency contacts.</summary>
    IResult BackupPlanPdf(JsonObject member)
    {
        var plan = store.All("BackupPlan").FirstOrDefault(p => Js.SameId(Js.Str(Js.Path(p, "member.id")), Js.Str(member["id"])));
        var lines = new List<string> { "Emergency Backup Plan", FullName(member), "" };
        foreach (var (k, label) in new[] { ("evacuationPlan", "Evacuation plan"), ("friendsAndFamilyPlan", "Friends and family"), ("alternateCaregivers", "Alternate caregivers"),
                     ("advancedDirective", "Advance directive"), ("advancedDirectiveLocation", "Advance directive location"), ("medListLocation", "Medication list location") })
            if (Js.Str(plan?[k]) is { Length: > 0 } v) lines.Add($"{label}: {v}");
        lines.Add("Emergency contacts:");
        lines.AddRange((member["contacts"] as JsonArray ?? []).OfType<JsonObject>()
            .Where(c => (c["roles"] as JsonArray ?? []).Any(r => Js.Str(r)?.StartsWith("Emergency") == true))
            .Select(c => $"  {Js.Str(c["firstName"])} {Js.Str(c["lastName"])} {Js.Str(Js.Path(c, "phone1.number"))}"));
        using var pdf = new PdfDocument();
        using (var g = XGraphics.FromPdfPage(pdf.AddPage()))
        {
            var font = new XFont("Arial", 11);
            for (var i = 0; i < lines.Count; i++) g.DrawString(lines[i], font, XBrushes.Black, 50, 60 + i * 16);
        }
        using var buffer = new MemoryStream();
        pdf.Save(buffer);
        return Results.File(buffer.ToArray(), "application/pdf", $"EmergencyBackupPlan_{Js.Str(member["externalMemberId"])}.pdf");
    }
}
