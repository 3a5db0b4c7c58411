// Stands in for the Garmelin API server's data: one in-memory store of JSON documents per type name, and its queries.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GarmelinApi;

public class JsonStore
{
    readonly Dictionary<string, List<JsonObject>> docs = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, byte[]> files = new(StringComparer.OrdinalIgnoreCase);
    public object Sync { get; } = new();

    /// <summary>Loads the seed: {"TypeName": [documents]}; a document's "content" (base64) becomes its stored file;
    /// a string "enum:Type.Member" becomes the member's number in the models' enum.</summary>
    public JsonStore(string seedPath)
    {
        var text = Regex.Replace(System.IO.File.ReadAllText(seedPath), "\"enum:(\\w+)\\.(\\w+)\"",
            m => Enums.Get(m.Groups[1].Value)?.GetValueOrDefault(m.Groups[2].Value) is int n ? n.ToString() : Warn($"seed: no enum member {m.Value}, 0 used"));
        var seed = JsonNode.Parse(text)!.AsObject();
        foreach (var (type, list) in seed)
            foreach (var doc in list!.AsArray().Select(d => d!.DeepClone().AsObject()))
            {
                if (doc.Remove("content", out var content))
                    files[Js.Str(doc["id"])!] = Convert.FromBase64String(Js.Str(content)!);
                Docs(type).Add(doc);
            }
    }

    static string Warn(string message) { Console.Error.WriteLine(message); return "0"; }

    /// <summary>The documents of a type (a snapshot of the list; the documents themselves are the stored ones).</summary>
    public List<JsonObject> All(string type) { lock (Sync) return Docs(type).ToList(); }

    List<JsonObject> Docs(string type) => docs.TryGetValue(type, out var list) ? list : docs[type] = new();

    public JsonObject? Find(string type, string? id) =>
        id == null ? null : All(type).FirstOrDefault(d => Js.SameId(Js.Str(d["id"]), id));

    /// <summary>The first document of the type whose email is this one (case aside); none for no email.</summary>
    public JsonObject? ByEmail(string type, string? email) => string.IsNullOrEmpty(email) ? null :
        All(type).FirstOrDefault(d => string.Equals(Js.Str(d["email"]), email, StringComparison.OrdinalIgnoreCase));

    public byte[]? File(string id) { lock (Sync) return files.GetValueOrDefault(id); }

    public string Put(string type, JsonObject doc, byte[]? file = null)
    {
        lock (Sync)
        {
            var id = Js.Str(doc["id"]);
            if (string.IsNullOrEmpty(id)) doc["id"] = id = $"{type.ToLowerInvariant()}-{Guid.NewGuid().ToString("N")[..8]}";
            if (Js.Str(doc["createdDate"]) is null or "" || Js.Str(doc["createdDate"])!.StartsWith("0001-")) doc["createdDate"] = DateTime.UtcNow;
            var list = Docs(type);
            var old = list.FindIndex(d => Js.Str(d["id"]) == id);
            if (old < 0) list.Add(doc);
            else
            {
                // Properties the client's model does not hold (the store's own links) survive an update.
                foreach (var (k, v) in list[old].Where(p => !doc.ContainsKey(p.Key)).ToList()) doc[k] = v?.DeepClone();
                doc["updatedDate"] = DateTime.UtcNow;
                list[old] = doc;
            }
            if (file != null) files[id] = file;
            return id;
        }
    }

    public bool Delete(string type, string id)
    {
        lock (Sync) return Docs(type).RemoveAll(d => Js.SameId(Js.Str(d["id"]), id)) > 0;
    }

    static readonly HashSet<string> Paging = new(StringComparer.OrdinalIgnoreCase) { "take", "skip", "currentpage", "orderby", "searchstring", "startdate", "enddate" };
    static readonly Dictionary<string, string> DateField = new(StringComparer.OrdinalIgnoreCase)
        { ["message"] = "createdDate", ["assessment"] = "date", ["document"] = "docDate", ["claim"] = "fromDate", ["providerinvoice"] = "createdDate", ["billingproviderpayment"] = "createdDate" };

    /// <summary>Filters by the query's parameters that name a property (memberId: MemberId or Member.Id), SearchString, StartDate/EndDate; sorts by OrderBy "Field,desc".
    /// Parameters that name no property of any document of the type are ignored, and so are those in <paramref name="skip"/>.</summary>
    public List<JsonObject> Filter(string type, IEnumerable<JsonObject> source, IQueryCollection q, params string[] skip)
    {
        var items = source.ToList();
        var all = All(type);
        foreach (var (key, values) in q)
        {
            var value = values.ToString();
            if (string.IsNullOrEmpty(value) || Paging.Contains(key) || skip.Contains(key, StringComparer.OrdinalIgnoreCase)) continue;
            if (!all.Any(d => Js.Resolve(d, key).Any())) continue;
            var wanted = values.SelectMany(v => v!.Split(',')).ToList();
            var idLike = key.EndsWith("id", StringComparison.OrdinalIgnoreCase);
            items = items.Where(d => Js.Resolve(d, key).Any(n => wanted.Any(w => Js.Matches(n, w, idLike)))).ToList();
        }
        var search = q["searchString"].ToString();
        if (search != "") items = items.Where(d => Js.Strings(d).Any(s => s.Contains(search, StringComparison.OrdinalIgnoreCase))).ToList();
        if (DateField.TryGetValue(type, out var field))
        {
            if (DateTime.TryParse(q["startDate"], CultureInfo.InvariantCulture, out var from)) items = items.Where(d => Js.Date(Js.Path(d, field)) >= from).ToList();
            if (DateTime.TryParse(q["endDate"], CultureInfo.InvariantCulture, out var to)) items = items.Where(d => Js.Date(Js.Path(d, field)) < to.Date.AddDays(1)).ToList();
        }
        var order = q["orderBy"].ToString().Split(',', ' ', StringSplitOptions.RemoveEmptyEntries);
        if (order.Length > 0)
        {
            var desc = order.Length > 1 && order[1].Equals("desc", StringComparison.OrdinalIgnoreCase);
            items = (desc ? items.OrderByDescending(d => Js.Path(d, order[0]), Js.Comparer) : items.OrderBy(d => Js.Path(d, order[0]), Js.Comparer)).ToList();
        }
        return items;
    }

    /// <summary>One page by Take and Skip (or CurrentPage); Take 0 or absent = all.</summary>
    public static List<JsonObject> Page(List<JsonObject> items, IQueryCollection q)
    {
        int.TryParse(q["take"], out var take);
        if (!int.TryParse(q["skip"], out var skip) && int.TryParse(q["currentPage"], out var page) && page > 0) skip = (page - 1) * take;
        var rest = items.Skip(Math.Max(skip, 0));
        return (take > 0 ? rest.Take(take) : rest).ToList();
    }
}

/// <summary>Helpers over JSON documents: case-insensitive property paths, id comparison by full or short id ("member-1001" / "1001").</summary>
public static class Js
{
    public static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    public static JsonNode? Prop(JsonNode? node, string name) =>
        node is JsonObject o ? o.FirstOrDefault(p => p.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value : null;

    public static JsonNode? Path(JsonNode? node, string path) => path.Split('.').Aggregate(node, Prop);

    public static string? Str(JsonNode? n) => n is JsonValue v ? (v.TryGetValue<string>(out var s) ? s : v.ToJsonString().Trim('"')) : null;

    public static DateTime? Date(JsonNode? n) => DateTime.TryParse(Str(n), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var d) ? d : null;

    public static bool Bool(JsonNode? n) => n is JsonValue v && v.TryGetValue<bool>(out var b) && b;

    public static string ShortId(string id) => id[(id.IndexOf('-') + 1)..];

    public static bool SameId(string? a, string? b) =>
        a != null && b != null && (a.Equals(b, StringComparison.OrdinalIgnoreCase) || ShortId(a).Equals(ShortId(b), StringComparison.OrdinalIgnoreCase));

    /// <summary>The nodes a query parameter names: the property itself, A.B where the name is A+B (memberId: Member.Id), the ids of a list
    /// As where the name is A+Id (billingProviderId: BillingProviders[].Id), or the property inside a top-level object.</summary>
    public static IEnumerable<JsonNode> Resolve(JsonObject doc, string name)
    {
        foreach (var (k, v) in doc)
        {
            if (v == null) continue;
            if (k.Equals(name, StringComparison.OrdinalIgnoreCase)) yield return v;
            else if (v is JsonArray list && name.EndsWith("Id", StringComparison.OrdinalIgnoreCase) && k.Equals(name[..^2] + "s", StringComparison.OrdinalIgnoreCase))
                foreach (var id in list.Select(i => Prop(i, "id")).OfType<JsonNode>()) yield return id;
            else if (v is JsonObject child)
            {
                if (name.Length > k.Length && name.StartsWith(k, StringComparison.OrdinalIgnoreCase) && Prop(child, name[k.Length..]) is { } sub) yield return sub;
                else if (Prop(child, name) is { } inner) yield return inner;
            }
        }
    }

    public static bool Matches(JsonNode node, string value, bool idLike) => node switch
    {
        JsonArray a => a.Any(e => e != null && Matches(e, value, idLike)),
        JsonObject o => Prop(o, "id") is { } id && Matches(id, value, true),
        _ => Str(node) is { } s && (idLike ? SameId(s, value) : s.Equals(value, StringComparison.OrdinalIgnoreCase))
    };

    public static IEnumerable<string> Strings(JsonNode? n) => n switch
    {
        JsonObject o => o.SelectMany(p => Strings(p.Value)),
        JsonArray a => a.SelectMany(Strings),
        JsonValue v when v.TryGetValue<string>(out var s) => new[] { s },
        _ => Array.Empty<string>()
    };

    public static readonly IComparer<JsonNode?> Comparer = Comparer<JsonNode?>.Create((x, y) =>
    {
        if (x is JsonValue a && y is JsonValue b && a.TryGetValue<double>(out var da) && b.TryGetValue<double>(out var db)) return da.CompareTo(db);
        return string.Compare(Str(x), Str(y), StringComparison.OrdinalIgnoreCase);
    });

    public static JsonObject Obj(object o) => JsonSerializer.SerializeToNode(o, Web)!.AsObject();
}

/// <summary>The models' enums by reflection: name → number (aliases included).</summary>
static class Enums
{
    static readonly Dictionary<string, Dictionary<string, int>> All = typeof(Garmelin.Models.SecureArea).Assembly.GetTypes().Where(t => t.IsEnum).DistinctBy(t => t.Name)
        .ToDictionary(t => t.Name, t => t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)
            .DistinctBy(f => f.Name, StringComparer.OrdinalIgnoreCase).ToDictionary(f => f.Name, f => Convert.ToInt32(f.GetRawConstantValue()), StringComparer.OrdinalIgnoreCase));

    public static Dictionary<string, int>? Get(string name) => All.GetValueOrDefault(name);
}
