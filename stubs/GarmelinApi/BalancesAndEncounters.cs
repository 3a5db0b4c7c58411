// Stands in for the Garmelin API server: named handlers of the billing and encounter components that the generic store cannot answer
// (monthly balances, their summaries and totals; providers contracted for a service; standardized remarks; voiding an 837 encounter).
using System.Globalization;
using System.Text.Json.Nodes;

namespace GarmelinApi;

public partial class Api
{
    static readonly string[] BalanceSources = ["MedicareA", "MedicareB", "MedicareD", "Medicaid", "PrivatePay"];

    /// <summary>The answer when the key is one of these actions, else null.</summary>
    async Task<IResult?> BalancesAndEncounters(HttpContext ctx, string key, IQueryCollection q)
    {
        switch (key)
        {
            case "get monthlybalance/paymentsources": return Ok(Arr(store.All("PaymentSource")));
            case "get monthlybalance/totalmemberbalance":
                var total = Totals(Balances(q));
                (total["memberId"], total["benefitPlanId"]) = (q["memberId"].ToString(), q["benefitPlanId"].ToString());
                return Ok(total);
            case "get monthlybalance/summaries":
                var rows = Balances(q).GroupBy(b => (Js.Str(Js.Path(b, "member.id")), Js.Date(b["serviceMonth"]))).Select(g =>
                {
                    var row = Totals(g);
                    (row["serviceMonth"], row["memberId"], row["member"]) = (g.First()["serviceMonth"]?.DeepClone(), g.Key.Item1, g.First()["member"]?.DeepClone());
                    row["benefitPlanId"] = Js.Str(Js.Path(g.First(), "benefitPlan.id"));
                    return row;
                }).Where(r => !NonZeroOnly(q) || BalanceSources.Any(s => (decimal)r[s + "Total"]! != 0)).OrderByDescending(r => Js.Date(r["serviceMonth"])).ToList();
                var sums = BalanceSources.Select(s => (JsonNode)new JsonObject { ["fieldName"] = s, ["value"] = rows.Sum(r => (decimal)r[s + "Total"]!) });
                return Ok(new JsonObject { ["data"] = Arr(JsonStore.Page(rows, q)), ["totalCount"] = rows.Count, ["aggregation"] = new JsonObject { ["decimalAggregates"] = new JsonArray(sums.ToArray()) } });
            case "get monthlybalance":
                var found = Balances(q).Where(b => !NonZeroOnly(q) || Balance(b) != 0).ToList();
                return Ok(new JsonObject { ["data"] = Arr(JsonStore.Page(found, q)), ["totalCount"] = found.Count });
            case "get provider/searchforauth":
                var (code, modifier) = (q["code"].ToString(), q["modifier"].ToString());
                return Ok(Arr(store.Filter("Provider", store.All("Provider"), q, "code", "modifier", "memberId", "benefitPlanId").Select(p =>
                    (p, s: (p["contractedServices"] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(s => Js.Str(s["procedureCode"]) == code
                        && string.Equals(Js.Str(s["modifier"]) ?? "", modifier, StringComparison.OrdinalIgnoreCase)))).Where(x => x.s != null)
                    .Select(x => new JsonObject
                    {
                        ["id"] = Js.Str(x.p["id"]), ["name"] = Js.Str(x.p["name"]), ["address"] = x.p["address"]?.DeepClone(),
                        ["counties"] = x.p["counties"]?.DeepClone(), ["costPerUnit"] = x.s!["rate"]?.DeepClone()
                    })));
            case "get serviceauthorization/standardizedremarks": return List("StandardizedRemark", store.All("StandardizedRemark"), q);
            case "put encountersubmission/void": // the model's own rule: an accepted one is voided and resubmitted, else excluded
                if (await ctx.Request.ReadFromJsonAsync<Garmelin.Models.EncounterSubmission>(Js.Web) is not { Encounter: not null } sub)
                    return Fail("An encounter submission was expected.");
                Garmelin.Models.EncounterSubmissionExtensions.Void(sub);
                return Ok(null, store.Put("EncounterSubmission", Js.Obj(sub)));
        }
        return null;
    }

    static bool NonZeroOnly(IQueryCollection q) => !string.Equals(q["showNonZeroBalancesOnly"], "false", StringComparison.OrdinalIgnoreCase);

    static decimal Balance(JsonObject b) => (b["capitatedPayments"] as JsonArray ?? []).Sum(p => decimal.TryParse(Js.Str(Js.Prop(p, "amount")), NumberStyles.Any, CultureInfo.InvariantCulture, out var a) ? a : 0);

    /// <summary>Monthly balances of MemberId, BenefitPlanId, PaymentSourceId and ServiceMonth (its month; the client sends it in its culture).</summary>
    List<JsonObject> Balances(IQueryCollection q)
    {
        DateTime? month = DateTime.TryParse(q["serviceMonth"], CultureInfo.CurrentCulture, DateTimeStyles.None, out var m)
            || DateTime.TryParse(q["serviceMonth"], CultureInfo.InvariantCulture, DateTimeStyles.None, out m) ? m : null;
        bool Is(JsonObject b, string path, string key) => q[key].ToString() is not { Length: > 0 } v || Js.SameId(Js.Str(Js.Path(b, path)), v);
        return store.All("MonthlyBalance").Where(b => Is(b, "member.id", "memberId") && Is(b, "benefitPlan.id", "benefitPlanId") && Is(b, "paymentSource.id", "paymentSourceId")
            && (month == null || Js.Date(b["serviceMonth"]) is { } d && d.Year == month.Value.Year && d.Month == month.Value.Month)).ToList();
    }

    /// <summary>The balances' sums by payment source: MedicareATotal … PrivatePayTotal (the source's name without spaces).</summary>
    static JsonObject Totals(IEnumerable<JsonObject> balances)
    {
        var totals = new JsonObject();
        foreach (var s in BalanceSources)
            totals[s + "Total"] = balances.Where(b => (Js.Str(Js.Path(b, "paymentSource.name")) ?? "").Replace(" ", "") == s).Sum(Balance);
        return totals;
    }
}
