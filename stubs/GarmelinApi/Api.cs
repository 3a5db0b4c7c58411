// Stands in for the Garmelin API server: the ApiService routes (GET {Type}[/{id}][/{action}], PUT/POST {Type}[/{action}], DELETE {Type}/{id})
// answered from the JSON store, with named handlers only where an action has behaviour of its own.
using System.Text.Json;
using System.Text.Json.Nodes;
using Garmelin.Models;

namespace GarmelinApi;

public partial class Api(JsonStore store, ILogger<Api> log)
{
    // Types whose GET {Type}?{key}= answers one document (GetAsync<T>(parameters)) rather than a list.
    static readonly Dictionary<string, string> Singles = new(StringComparer.OrdinalIgnoreCase)
        { ["careplan"] = "memberId", ["medicationlist"] = "memberId", ["backupplan"] = "memberId" };

    public async Task<IResult> Handle(HttpContext ctx, string path)
    {
        var seg = path.Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
        if (seg.Count > 0 && seg[0].Equals("providerclient", StringComparison.OrdinalIgnoreCase)) seg.RemoveAt(0);
        if (seg.Count == 0) return Results.NotFound();
        var (method, q, type) = (ctx.Request.Method, ctx.Request.Query, seg[0]);
        string? id = null, action = null;
        if (seg.Count == 2 && (method == "DELETE" || store.Find(type, seg[1]) != null)) id = seg[1];
        else if (seg.Count == 2) action = seg[1];
        else if (seg.Count > 2) (id, action) = (seg[1], seg[2]);
        var key = $"{method} {type}{(id != null ? "/{id}" : "")}{(action != null ? "/" + action : "")}".ToLowerInvariant();

        if (await BalancesAndEncounters(ctx, key, q) is { } balancesAndEncounters) return balancesAndEncounters;
        if (await MemberCare(ctx, key, id, q) is { } memberCare) return memberCare;
        switch (key)
        {
            case "get system/connect": return Results.Text("OKAY");
            case "get system/getsettings": return Raw(Settings());
            case "put system/clientlogevent":
                log.LogWarning("Client log event: {Event}", await new StreamReader(ctx.Request.Body).ReadToEndAsync());
                return Ok();
            case "get provideruser/getprovideruser": return Raw(ProviderUserFor(ctx, q["email"]));
            case "get provideruser/providerportaluserexists":
                return Raw(JsonValue.Create(store.ByEmail("ProviderUser", q["email"]) is { } pu && !Js.Bool(pu["inActive"])));
            case "get provideruser/getsecurearealist": return Raw(SecureAreas(store.ByEmail("ProviderUser", q["email"])));
            case "get appuser/getsecurearealist": return Raw(SecureAreas(store.ByEmail("AppUser", Caller(ctx))));
            case "get appuser/byids":
                var ids = q["appUserIds"].SelectMany(v => v!.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)).ToList();
                return Ok(Arr(store.All("AppUser").Where(u => ids.Any(i => Js.SameId(Js.Str(u["id"]), i)))));
            case "get member/bybillingprovider":
                var linked = MembersOf(q["billingProviderId"]);
                return Ok(Arr(store.Filter(type, store.All(type).Where(m => linked.Contains(Js.Str(m["id"])!)), q, "billingProviderId").Select(MemberSearch)));
            case "get member" when q.ContainsKey("selectedBillingProviderId"):
                var member = store.Find(type, q["memberId"]);
                var bp = q["selectedBillingProviderId"].ToString();
                return Ok(member != null && (bp == "" || MembersOf(bp).Contains(Js.Str(member["id"])!)) ? member.DeepClone() : null);
            case "get member/{id}/activeenrollments":
                return Ok(Arr((store.Find(type, id)?["enrollments"] as JsonArray ?? []).OfType<JsonObject>().Where(e => CurrentStatus(e) != "Closed")));
            case "get benefitplan/{id}/coordinatedservices":
                return Ok(Arr(CoordinatedServices(store.Find(type, id))));
            case "get message": return List(type, MessageSearch(q), q, "recipientEmail", "messageUserEmail");
            case "get message/recipients": return Ok(Recipients(q["searchString"], q["take"], Caller(ctx)));
            case "post serviceauthorization/acceptdecline": return AcceptDecline(q["id"], q["accept"] == "true", Caller(ctx));
            case "get authorization/getall":
                bool OfBillingProvider(JsonObject a) => Js.SameId(Js.Str(Js.Path(a, "billingProvider.id")), q["billingProviderId"]);
                return Ok(Arr(store.All("Authorization").Where(OfBillingProvider).Select(CategoryAuthModel)
                    .Concat(store.All("ServiceAuthorization").Where(OfBillingProvider).Select(ServiceAuthModel))));
            case "get assessment/initial": return Ok(Arr(InitialAssessments(q)));
            case "get assessment/bymember": return Ok(Arr(store.Filter(type, store.All(type), q)));
            case "get document/unsigned": return Ok(Arr(UnsignedDocuments(q["memberId"])));
            case "get document": return List(type, DocumentSearch(q), q, "ownerId", "billingProviderId", "docTypeId");
            case "get document/documentforprovider": return Ok(store.Find(type, q["documentId"])?.DeepClone());
            case "get document/{id}/downloadstream" or "get document/{id}/downloadstreamforprovider" or "get document/{id}/download"
                or "get systemdocument/{id}/download":
                return Download(type, id!);
            case "post document" when ctx.Request.HasFormContentType: return await Upload(ctx);
            // Claims, payments, invoices, EOPs: Billing.cs.
            case "get claim": return List(type, store.All(type).Where(c => BatchIs(c, "adjudicationBatch", q["claimBatchId"]) && BatchIs(c, "paymentBatch", q["paymentBatchId"])), q, "claimBatchId", "paymentBatchId");
            case "get providerinvoice":
                return List(type, store.All(type).Where(i => q["rejectedOnly"] != "True" && q["rejectedOnly"] != "true" || Js.Str(i["status"]) == ((int)ProviderInvoiceStatus.Rejected).ToString()), q);
            case "post providerinvoice" when ctx.Request.HasFormContentType: return await ImportInvoice(ctx);
            case "get providerinvoice/{id}/download": return Download(type, id!);
            case "get providerinvoice/{id}/downloadresultfile": return ResultFile(id!);
            case "get providerinvoice/{id}/downloadeop": return Eop(Payments(id).Where(p => Js.SameId(Js.Str(p["paymentBatchId"]), q["paymentBatchId"])).ToList());
            case "get billingproviderpayment/{id}/streameop": return Eop(store.Find(type, id) is { } payment ? [payment] : []);
            case "get providerinvoice/eops":
                return Ok(Arr(Payments(q["id"]).Where(p => Js.Bool(p["eopGenerated"])).DistinctBy(p => Js.Str(p["paymentBatchId"]))
                    .Select(p => new JsonObject { ["paymentBatchId"] = Js.Str(p["paymentBatchId"]), ["batchDate"] = p["createdDate"]?.DeepClone() })));
        }

        switch (method)
        {
            case "GET" when id == null: return List(type, store.All(type), q);
            case "GET" when action == null:
                return store.Find(type, id) is { } doc ? Ok(doc.DeepClone()) : Fail($"{type} {id} not found.");
            case "GET": return Results.NotFound();
            case "PUT" or "POST":
                var text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                return string.IsNullOrWhiteSpace(text) ? Ok() : JsonNode.Parse(text) is JsonObject o ? Ok(null, store.Put(type, o)) : Fail("A JSON object was expected.");
            case "DELETE": return store.Delete(type, id!) ? Ok(null, id) : Fail($"{type} {id} not found.");
        }
        return Results.NotFound();
    }

    /// <summary>A search: one document (Singles), a page as PagedResult {Data, TotalCount} when Skip or CurrentPage is given, else a list.</summary>
    IResult List(string type, IEnumerable<JsonObject> source, IQueryCollection q, params string[] handled)
    {
        var items = store.Filter(type, source, q, handled);
        if (Singles.TryGetValue(type, out var single) && q.ContainsKey(single)) return Ok(items.FirstOrDefault()?.DeepClone());
        if (q.ContainsKey("skip") || q.ContainsKey("currentPage"))
            return Ok(new JsonObject { ["data"] = Arr(JsonStore.Page(items, q).Select(d => View(type, d))), ["totalCount"] = items.Count });
        return Ok(Arr(items.Select(d => View(type, d))));
    }

    /// <summary>The search model a list of the type is read into, where it differs from the stored document.</summary>
    JsonNode View(string type, JsonObject d) => type.ToLowerInvariant() switch
    {
        "member" => MemberSearch(d),
        "claim" => ClaimSearch(d),
        "serviceauthorization" => ServiceAuthView(d),
        "document" => new JsonObject
        {
            ["id"] = d["id"]?.DeepClone(), ["type"] = Js.Str(Js.Path(d, "type.id")), ["typeName"] = Js.Str(Js.Path(d, "type.name")), ["name"] = d["name"]?.DeepClone(),
            ["status"] = d["status"]?.DeepClone(), ["docDate"] = d["docDate"]?.DeepClone(), ["expireDate"] = d["expireDate"]?.DeepClone(),
            ["sharedWithProviders"] = Js.Bool(d["sharedWithProviders"]), ["memberSignedDate"] = Js.Path(d, "memberSignature.date")?.DeepClone(),
            ["userSignedDate"] = Js.Path(d, "userSignature.date")?.DeepClone(), ["providerName"] = Js.Str(Js.Path(d, "provider.name") ?? Js.Path(d, "billingProvider.name"))
        },
        "assessment" => new JsonObject
        {
            ["id"] = d["id"]?.DeepClone(), ["member"] = d["member"]?.DeepClone(), ["memberFullName"] = FullName(d["member"]), ["type"] = Js.Str(Js.Path(d, "form.name")),
            ["date"] = d["date"]?.DeepClone(), ["createdBy"] = d["createdByUserName"]?.DeepClone(), ["created"] = d["createdDate"]?.DeepClone(), ["updated"] = d["updatedDate"]?.DeepClone(),
            ["formId"] = Js.Str(Js.Path(d, "form.id")), ["formName"] = Js.Str(Js.Path(d, "form.name")), ["signedBy"] = d["signer"] is JsonObject s ? FullName(s) : null,
            ["signedDate"] = d["signedDate"]?.DeepClone()
        },
        _ => d.DeepClone()
    };

    static IResult Raw(JsonNode? n) => Results.Content(n?.ToJsonString() ?? "null", "application/json");
    static IResult Ok(JsonNode? data = null, string? id = null) =>
        Raw(new JsonObject { ["success"] = true, ["id"] = id, ["message"] = null, ["data"] = data, ["errorType"] = 0 });
    static IResult Fail(string message) => Raw(new JsonObject { ["success"] = false, ["message"] = message, ["errorType"] = 0 });
    static JsonArray Arr(IEnumerable<JsonNode?> items) => new(items.Select(i => i?.DeepClone()).ToArray());

    /// <summary>The signed-in user's email, read from the bearer token (the stand-in does not check tokens).</summary>
    static string? Caller(HttpContext ctx)
    {
        var parts = ctx.Request.Headers.Authorization.ToString().Split(' ').Last().Split('.');
        if (parts.Length != 3) return null;
        try { return Js.Str(JsonNode.Parse(SignIn.UnB64(parts[1]))?["email"]); }
        catch (Exception) { return null; }
    }

    JsonObject Settings()
    {
        var settings = store.All("SystemSettings").FirstOrDefault()?.DeepClone().AsObject() ?? new JsonObject();
        settings["benefitPlanList"] = Arr(store.All("BenefitPlan"));
        settings["appUserList"] = Arr(store.All("AppUser"));
        return settings;
    }

    JsonNode? ProviderUserFor(HttpContext ctx, string? email)
    {
        if (store.ByEmail("ProviderUser", email) is not { } u) return null;
        var bps = u["billingProviders"]?.DeepClone() as JsonArray ?? [];
        return new JsonObject
        {
            ["firstName"] = Js.Str(u["firstName"]), ["lastName"] = Js.Str(u["lastName"]), ["username"] = Js.Str(u["email"]),
            ["token"] = ctx.Request.Headers.Authorization.ToString().Split(' ').Last() is { Length: > 0 } t ? t : null,
            ["billingProviders"] = bps, ["primaryBillingProvider"] = bps.FirstOrDefault()?.DeepClone(), ["passwordChangeRequired"] = false,
            ["timeZone"] = Js.Str(Js.Path(Settings(), "configuration.providerUserTimeZone")), ["notifyOfAuthChanges"] = Js.Bool(u["notifyOfAuthChanges"])
        };
    }

    /// <summary>The user's roles' SecureAreaAccess list as numbers; a role entry names an area and a level by name, number or "*" (all).
    /// Without a user: none.</summary>
    JsonArray SecureAreas(JsonObject? user)
    {
        var entries = (user?["userRoleIds"] as JsonArray ?? []).Select(r => store.Find("UserRole", Js.Str(r)))
            .SelectMany(r => (r?["secureAreaAccessesList"] as JsonArray ?? []).OfType<JsonObject>()).ToList();
        var pairs = entries.SelectMany(e => EnumValues("SecureArea", Js.Str(e["secureArea"]))
            .SelectMany(a => EnumValues("AccessLevel", Js.Str(e["accessLevel"])).Select(l => (a, l)))).Distinct();
        return new JsonArray(pairs.Select(p => (JsonNode)new JsonObject { ["secureArea"] = p.a, ["accessLevel"] = p.l }).ToArray());
    }

    IEnumerable<int> EnumValues(string enumName, string? value)
    {
        var members = Enums.Get(enumName)!;
        if (int.TryParse(value, out var n)) return [n];
        if (value == "*") return members.Values.Distinct();
        if (value != null && members.TryGetValue(value, out var v)) return [v];
        log.LogWarning("{Enum} has no member {Value}", enumName, value);
        return [];
    }

    /// <summary>Members with a service or category authorization of the billing provider.</summary>
    HashSet<string> MembersOf(string? billingProviderId) =>
        store.All("ServiceAuthorization").Concat(store.All("Authorization"))
            .Where(a => Js.SameId(Js.Str(Js.Path(a, "billingProvider.id")), billingProviderId))
            .Select(a => Js.Str(Js.Path(a, "member.id"))).OfType<string>()
            .Select(id => Js.Str(store.Find("Member", id)?["id"]) ?? id).ToHashSet();

    static string? CurrentStatus(JsonObject enrollment) => (enrollment["statusList"] as JsonArray ?? []).OfType<JsonObject>()
        .Where(s => Js.Date(s["effectiveDate"]) <= DateTime.Now).OrderBy(s => Js.Date(s["effectiveDate"])).LastOrDefault() is { } st ? Js.Str(st["name"]) : null;

    static string FullName(JsonNode? m) => Js.Str(Js.Prop(m, "fullName")) ?? string.Join(" ",
        new[] { Js.Str(Js.Prop(m, "firstName")), Js.Str(Js.Prop(m, "middleName")), Js.Str(Js.Prop(m, "lastName")) }.Where(s => !string.IsNullOrEmpty(s)));

    static string MemberNameId(JsonNode? m) => $"{Js.Str(Js.Prop(m, "lastName"))}, {Js.Str(Js.Prop(m, "firstName"))} ({Js.Str(Js.Prop(m, "externalMemberId"))})";

    JsonObject MemberSearch(JsonObject m)
    {
        var enrollments = (m["enrollments"] as JsonArray ?? []).OfType<JsonObject>().Where(e => CurrentStatus(e) != "Closed").ToList();
        return new JsonObject
        {
            ["id"] = Js.Str(m["id"]), ["idShort"] = Js.ShortId(Js.Str(m["id"])!), ["externalMemberId"] = Js.Str(m["externalMemberId"]),
            ["firstName"] = Js.Str(m["firstName"]), ["middleName"] = Js.Str(m["middleName"]), ["lastName"] = Js.Str(m["lastName"]), ["preferredName"] = Js.Str(m["preferredName"]),
            ["fullName"] = FullName(m), ["fullNameLastFirst"] = $"{Js.Str(m["lastName"])}, {Js.Str(m["firstName"])}",
            ["medicaidId"] = Js.Str(m["medicaidId"]), ["medicareId"] = Js.Str(Js.Path(m, "medicare.medicareId")), ["birthDate"] = m["birthDate"]?.DeepClone(),
            ["memberGroup"] = Js.Str(Js.Path(m, "memberGroup.name")), ["ssnLastFour"] = Js.Str(m["ssn"]) is { Length: >= 4 } ssn ? ssn[^4..] : null,
            ["plans"] = string.Join(", ", enrollments.Select(e => $"{Js.Str(Js.Path(e, "benefitPlan.name"))} ({CurrentStatus(e)})")),
            ["careTeam"] = string.Join(", ", enrollments.SelectMany(e => (e["assignedUsers"] as JsonArray ?? []).OfType<JsonObject>())
                .Select(a => $"{FullName(a["user"])} ({Js.Str(a["role"])})").Distinct())
        };
    }

    static bool Approved(JsonNode? f) => Js.Prop(f, "status") is not JsonValue v || Js.Str(v) == ((int)FrequencyStatus.Approved).ToString();

    static readonly string Stopped = ((int)FrequencyChangeType.Stopped).ToString();

    static IEnumerable<JsonObject> Frequencies(JsonObject sa) => (sa["frequency"] as JsonArray ?? []).OfType<JsonObject>();

    static JsonObject? LatestApproved(JsonObject sa) => Frequencies(sa).Where(Approved).OrderBy(f => Js.Date(f["effectiveDate"])).LastOrDefault();

    static string CodeDisplay(JsonNode? c)
    {
        var (start, end, mod) = (Js.Str(Js.Prop(c, "procedureCodeStart")), Js.Str(Js.Prop(c, "procedureCodeEnd")), Js.Str(Js.Prop(c, "modifier")));
        return $"{Js.Str(Js.Prop(c, "description"))} ({start}{(start == end || end == null ? "" : " - " + end)})" + (string.IsNullOrEmpty(mod) ? "" : $" ({mod})");
    }

    /// <summary>A service authorization with what its list models add (ServiceAuthorizationProviderModel, ServiceAuthorizationSearchModel).</summary>
    static JsonObject ServiceAuthView(JsonObject sa)
    {
        var v = sa.DeepClone().AsObject();
        var latest = LatestApproved(sa);
        var approved = Frequencies(sa).Where(Approved).OrderBy(f => Js.Date(f["effectiveDate"])).ToList();
        var (code, provider) = (CodeDisplay(sa["codeRange"]), Js.Str(Js.Path(sa, "provider.name")));
        v["idShort"] = Js.ShortId(Js.Str(sa["id"])!);
        (v["serviceDisplay"], v["codeRangeDisplay"], v["providerName"], v["providerDisplay"]) = (code, code, provider, provider);
        v["codeRangeProviderDisplay"] = $"{code} - {provider}";
        v["latestApprovedFrequency"] = latest?.DeepClone();
        v["frequencyDisplay"] = latest.Deserialize<AuthorizationFrequency>(Js.Web).GetFrequencyDisplay();
        v["providerStatus"] = latest?["providerStatus"]?.DeepClone();
        v["status"] = latest != null ? "Approved" : "Denied";
        v["startDate"] = approved.FirstOrDefault()?["effectiveDate"]?.DeepClone();
        v["stopDate"] = approved.FirstOrDefault(f => Js.Str(f["change"]) == Stopped)?["effectiveDate"]?.DeepClone();
        return v;
    }

    static JsonObject ServiceAuthModel(JsonObject sa)
    {
        var v = ServiceAuthView(sa);
        return new JsonObject
        {
            ["authorizationType"] = (int)AuthorizationType.ServiceAuthorization, ["authorizationId"] = Js.Str(sa["id"]), ["authorizationShortId"] = Js.ShortId(Js.Str(sa["id"])!), ["memberNameId"] = MemberNameId(sa["member"]),
            ["type"] = $"{v["serviceDisplay"]} <br /> {v["frequencyDisplay"]}", ["providerName"] = Js.Str(v["providerName"]), ["fromDate"] = v["startDate"]?.DeepClone(),
            ["toDate"] = v["stopDate"]?.DeepClone(), ["authorizationNumber"] = Js.Str(sa["authorizationNumber"]),
            ["codeModifierStandardRemark"] = $"{Js.Str(Js.Path(sa, "codeRange.procedureCodeStart"))} | {Js.Str(Js.Path(sa, "codeRange.modifier"))} | {Js.Str(Js.Path(v["latestApprovedFrequency"], "standardizedRemark.code"))}",
            ["frequency"] = Frequencies(sa).OrderBy(f => Js.Date(f["effectiveDate"])).LastOrDefault()?.DeepClone(),
            ["latestApprovedFrequency"] = v["latestApprovedFrequency"]?.DeepClone(), ["codeRange"] = sa["codeRange"]?.DeepClone()
        };
    }

    static JsonObject CategoryAuthModel(JsonObject a) => new()
    {
        ["authorizationType"] = (int)AuthorizationType.Authorization, ["authorizationId"] = Js.Str(a["id"]), ["authorizationShortId"] = Js.ShortId(Js.Str(a["id"])!), ["memberNameId"] = MemberNameId(a["member"]),
        ["providerName"] = Js.Str(Js.Path(a, "provider.name")), ["type"] = string.Join(", ", (a["benefitCategoryNames"] as JsonArray ?? []).Select(Js.Str)),
        ["fromDate"] = a["fromDate"]?.DeepClone(), ["toDate"] = a["toDate"]?.DeepClone(), ["authorizationNumber"] = Js.Str(a["authorizationNumber"]), ["notes"] = Js.Str(a["notes"])
    };

    /// <summary>Accept or decline: the provider status of the latest approved frequency becomes Accepted or Declined, by whom and when.</summary>
    IResult AcceptDecline(string? id, bool accept, string? caller)
    {
        lock (store.Sync)
        {
            if (store.Find("ServiceAuthorization", id) is not { } sa || LatestApproved(sa) is not { } f) return Fail($"Service authorization {id} not found.");
            f["providerStatus"] = (int)(accept ? ProviderAuthStatus.Accepted : ProviderAuthStatus.Declined);
            f["providerStatusApprovedDate"] = DateTime.UtcNow;
            f["providerStatusApprovedUser"] = caller ?? "provider";
            sa["updatedDate"] = DateTime.UtcNow;
            return Ok(null, Js.Str(sa["id"]));
        }
    }

    IEnumerable<JsonObject> CoordinatedServices(JsonObject? plan) =>
        (plan?["benefitCategories"] as JsonArray ?? []).OfType<JsonObject>().SelectMany(c => (c["codeRanges"] as JsonArray ?? []).OfType<JsonObject>())
            .Where(r => Js.Bool(r["coordinated"])).Select(r => new JsonObject
            {
                ["display"] = CodeDisplay(r), ["procedureCodeStart"] = Js.Str(r["procedureCodeStart"]), ["procedureCodeEnd"] = Js.Str(r["procedureCodeEnd"]),
                ["costPerUnit"] = r["reimbursement"]?.DeepClone() ?? 0, ["modifier"] = Js.Str(r["modifier"]), ["description"] = Js.Str(r["description"]),
                ["unitDefinition"] = r["unitDefinition"]?.DeepClone() ?? 0
            });

    /// <summary>RecipientEmail, MessageUserEmail (sender or recipient), UnreadOnly, IncludeArchived; the rest by the store's filters.</summary>
    IEnumerable<JsonObject> MessageSearch(IQueryCollection q)
    {
        bool Is(JsonObject m, string who, string? email) => string.Equals(Js.Str(Js.Path(m, who + ".email")), email, StringComparison.OrdinalIgnoreCase);
        var (recipient, user) = (q["recipientEmail"].ToString(), q["messageUserEmail"].ToString());
        return store.All("Message")
            .Where(m => recipient == "" || Is(m, "recipient", recipient))
            .Where(m => user == "" || Is(m, "recipient", user) || Is(m, "sender", user))
            .Where(m => q["includeArchived"] == "True" || q["includeArchived"] == "true" || !Js.Bool(m["archived"]))
            .Where(m => !(q["unreadOnly"] == "True" || q["unreadOnly"] == "true") || !Js.Bool(m["read"]))
            .ToList();
    }

    JsonArray Recipients(string? search, string? take, string? caller)
    {
        var tz = Js.Str(Js.Path(Settings(), "configuration.providerUserTimeZone"));
        var staff = store.All("AppUser").Where(u => Js.Bool(u["active"])).Select(u => new JsonObject
            { ["email"] = Js.Str(u["email"]), ["name"] = FullName(u), ["timeZone"] = Js.Str(u["timeZone"]) });
        var providers = store.All("ProviderUser").Where(u => !Js.Bool(u["inActive"])).Select(u => new JsonObject
        {
            ["email"] = Js.Str(u["email"]), ["name"] = FullName(u), ["timeZone"] = tz,
            ["billingProviderName"] = Js.Str(Js.Path((u["billingProviders"] as JsonArray)?.FirstOrDefault(), "name")),
            ["multipleBillingProviders"] = (u["billingProviders"] as JsonArray)?.Count > 1
        });
        var found = staff.Concat(providers).Where(u => !string.Equals(Js.Str(u["email"]), caller, StringComparison.OrdinalIgnoreCase))
            .Where(u => string.IsNullOrEmpty(search) || Js.Strings(u).Any(s => s.Contains(search, StringComparison.OrdinalIgnoreCase)));
        return Arr(int.TryParse(take, out var n) && n > 0 ? found.Take(n) : found);
    }

    IEnumerable<JsonObject> InitialAssessments(IQueryCollection q)
    {
        var since = Js.Date(JsonValue.Create(q["enrollmentActiveDate"].ToString())) ?? DateTime.MinValue;
        return store.All("Assessment").Where(a => Js.SameId(Js.Str(Js.Path(a, "member.id")), q["memberId"]) && Js.Date(a["date"]) >= since)
            .OrderBy(a => Js.Date(a["date"])).GroupBy(a => Js.Str(Js.Path(a, "form.name"))).Select(g => g.First());
    }

    /// <summary>OwnerId (the member or the billing provider), BillingProviderId (a member's documents only when shared with providers),
    /// DocTypeId, SharedWithProviderOnly, ExpiresWithinDays.</summary>
    IEnumerable<JsonObject> DocumentSearch(IQueryCollection q)
    {
        var (owner, bp, docType) = (q["ownerId"].ToString(), q["billingProviderId"].ToString(), q["docTypeId"].ToString());
        int.TryParse(q["expiresWithinDays"], out var days);
        bool IdIs(JsonObject d, string path, string v) => Js.SameId(Js.Str(Js.Path(d, path)), v);
        return store.All("Document")
            .Where(d => owner == "" || IdIs(d, "member.id", owner) || IdIs(d, "billingProvider.id", owner))
            .Where(d => bp == "" || (d["member"] is JsonObject ? Js.Bool(d["sharedWithProviders"]) || IdIs(d, "billingProvider.id", bp) : IdIs(d, "billingProvider.id", bp)))
            .Where(d => docType == "" || IdIs(d, "type.id", docType))
            .Where(d => !(q["sharedWithProviderOnly"] == "True" || q["sharedWithProviderOnly"] == "true") || Js.Bool(d["sharedWithProviders"]))
            .Where(d => days <= 0 || Js.Date(d["expireDate"]) <= DateTime.Today.AddDays(days)).ToList();
    }

    /// <summary>The member's documents of a member-signable type that the member has not signed (UnsignedDocument: the document, its type, its file).</summary>
    IEnumerable<JsonObject> UnsignedDocuments(string? memberId)
    {
        return store.All("Document").Where(d => Js.SameId(Js.Str(Js.Path(d, "member.id")), memberId) && d["memberSignature"] == null)
            .Select(d => (d, docType: DocType(Js.Str(Js.Path(d, "type.id")))))
            .Where(x => Js.Bool(x.docType?["memberSignable"]))
            .Select(x => new JsonObject
            {
                ["id"] = Js.Str(x.d["id"]), ["document"] = x.d.DeepClone(), ["docType"] = x.docType!.DeepClone(),
                ["attachment"] = store.File(Js.Str(x.d["id"])!) is { } file ? Convert.ToBase64String(file) : null
            });
    }

    /// <summary>The settings' doc type with this id.</summary>
    JsonObject? DocType(string? id) => (store.All("SystemSettings").FirstOrDefault()?["docTypeList"] as JsonArray ?? [])
        .OfType<JsonObject>().FirstOrDefault(t => Js.SameId(Js.Str(t["id"]), id));

    IResult Download(string type, string id)
    {
        var doc = store.Find(type, id);
        if (doc == null || store.File(Js.Str(doc["id"])!) is not { } bytes) return Results.NotFound();
        var name = Js.Str(doc["name"]) ?? "document";
        var pdf = bytes.AsSpan().StartsWith("%PDF"u8);
        if (pdf && !name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase)) name += ".pdf";
        return Results.File(bytes, pdf ? "application/pdf" : "application/octet-stream", name);
    }

    /// <summary>POST Document, multipart: the file and name, ownerId, typeId, status, docDate, expireDate, note, sharedWithProviders.</summary>
    async Task<IResult> Upload(HttpContext ctx)
    {
        var form = await ctx.Request.ReadFormAsync();
        if (form.Files.FirstOrDefault() is not { } file) return Results.Text("No file was sent.", statusCode: 400);
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        string? Field(string k) => form[k].ToString() is { Length: > 0 } v && v != "null" ? v : null;
        JsonNode? DateField(string k) => DateTime.TryParse(Field(k), System.Globalization.CultureInfo.InvariantCulture, out var d) ? JsonValue.Create(d) : null;
        var docType = DocType(Field("typeId"));
        var doc = new JsonObject
        {
            ["name"] = Field("name") ?? file.FileName, ["type"] = new JsonObject { ["id"] = Field("typeId"), ["name"] = Js.Str(docType?["name"]) },
            ["status"] = Field("status"), ["docDate"] = DateField("docDate"), ["expireDate"] = DateField("expireDate"), ["note"] = Field("note"),
            ["sharedWithProviders"] = bool.TryParse(Field("sharedWithProviders"), out var shared) && shared, ["createdByUserName"] = Caller(ctx)
        };
        if (store.Find("Member", Field("ownerId")) is { } m)
            doc["member"] = new JsonObject { ["id"] = Js.Str(m["id"]), ["firstName"] = Js.Str(m["firstName"]), ["lastName"] = Js.Str(m["lastName"]), ["fullName"] = FullName(m) };
        else if (store.Find("BillingProvider", Field("ownerId")) is { } owner)
            doc["billingProvider"] = new JsonObject { ["id"] = Js.Str(owner["id"]), ["name"] = Js.Str(owner["name"]) };
        else return Results.Text("The owner is neither a member nor a billing provider.", statusCode: 400);
        return Ok(null, store.Put("Document", doc, buffer.ToArray()));
    }
}
