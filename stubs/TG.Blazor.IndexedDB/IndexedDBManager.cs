// Stands in for TG.Blazor.IndexedDB's IndexedDBManager: named stores of JSON records by key, kept by the
// stand-in for the app's lifetime; an index is a top-level property of the record.
using System.Text.Json.Nodes;

namespace TG.Blazor.IndexedDB;

public class IndexedDBManager
{
    private readonly Dictionary<string, Dictionary<string, string>> _stores = new();

    public Task PutRecord(string store, string key, JsonObject record)
    {
        lock (_stores) Store(store)[key] = record.ToJsonString();
        return Task.CompletedTask;
    }

    public Task<JsonObject> GetRecordById(string store, string key)
    {
        lock (_stores) return Task.FromResult(Store(store).TryGetValue(key, out var json) ? Parse(json) : null);
    }

    public Task<List<JsonObject>> GetRecords(string store)
    {
        lock (_stores) return Task.FromResult(Store(store).Values.Select(Parse).ToList());
    }

    public Task<List<JsonObject>> GetRecordsByIndex(string store, string index, string value)
    {
        lock (_stores) return Task.FromResult(Store(store).Values.Select(Parse).Where(r => Matches(r, index, value)).ToList());
    }

    public Task DeleteRecord(string store, string key)
    {
        lock (_stores) Store(store).Remove(key);
        return Task.CompletedTask;
    }

    public Task DeleteRecordsByIndex(string store, string index, string value)
    {
        lock (_stores)
        {
            var records = Store(store);
            foreach (var key in records.Where(r => Matches(Parse(r.Value), index, value)).Select(r => r.Key).ToList())
                records.Remove(key);
        }
        return Task.CompletedTask;
    }

    private Dictionary<string, string> Store(string name) =>
        _stores.TryGetValue(name, out var store) ? store : _stores[name] = new();

    private static JsonObject Parse(string json) =>
        JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true }).AsObject();

    /// <summary>
    /// Parse makes property lookups ignore case, and values match by their text, so 5 and "5" both
    /// match "5". Browser IndexedDB key paths are case-sensitive, and its keys compare by type as
    /// well.
    /// </summary>
    private static bool Matches(JsonObject record, string index, string value) =>
        record[index] is JsonValue v && v.ToString() == value;
}
