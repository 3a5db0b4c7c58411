using System.Text.Json;
using System.Text.Json.Nodes;
using Garmelin.Models;
using TG.Blazor.IndexedDB;

namespace Garmelin.Services;

// Offline records in the browser's IndexedDB: one store per type name, keyed by the entity's Id (a new Guid
// for a new entity) or a given key; records of a member carry a "MemberId" index.
// overwrite: replace a record of the same key whole; else its stored values stay where the new one has none.
// lockOption: the write waits for earlier locked writes.
public class ClientDbService
{
    private readonly IndexedDBManager _db;
    private readonly SemaphoreSlim _writeLock = new(1, 1);

    public ClientDbService(IndexedDBManager db) => _db = db;

    public async Task<T> Get<T>(string key)
    {
        var record = await _db.GetRecordById(typeof(T).Name, key);
        return record == null ? default : record.Deserialize<T>();
    }

    public async Task<IEnumerable<T>> GetAll<T>() =>
        (await _db.GetRecords(typeof(T).Name)).Select(r => r.Deserialize<T>());

    public async Task<IEnumerable<T>> Query<T>(string indexName, string value) =>
        (await _db.GetRecordsByIndex(typeof(T).Name, indexName, value)).Select(r => r.Deserialize<T>());

    public Task<string> AddUpdate<T>(T item, bool overwrite, bool lockOption, string key = null) =>
        Put(item, overwrite, lockOption, key, (typeof(T).GetProperty("Member")?.GetValue(item) as MemberInfo)?.Id);

    public Task AddUpdateAssessmentWithIndex(Assessment assessment, bool overwrite, bool lockOption) =>
        Put(assessment, overwrite, lockOption, null, assessment.Member?.Id);

    public Task AddUpdateUnsignedDocumentWithIndex(UnsignedDocument document, bool overwrite, bool lockOption) =>
        Put(document, overwrite, lockOption, null, document.Document?.Member?.Id);

    public async Task DeleteMemberAndAssociatedData(Member member)
    {
        await _db.DeleteRecord(nameof(Member), member.Id);
        foreach (var store in new[] { nameof(Assessment), nameof(MedicationList), nameof(UnsignedDocument) })
            await _db.DeleteRecordsByIndex(store, "MemberId", member.Id);
    }

    private async Task<string> Put<T>(T item, bool overwrite, bool lockOption, string key, string memberId)
    {
        if (item is BaseEntity entity) key ??= entity.Id ??= Guid.NewGuid().ToString();
        key ??= Guid.NewGuid().ToString();
        var record = JsonSerializer.SerializeToNode(item).AsObject();
        if (memberId != null) record["MemberId"] = memberId;
        if (lockOption) await _writeLock.WaitAsync();
        try
        {
            var stored = overwrite ? null : await _db.GetRecordById(typeof(T).Name, key);
            foreach (var (name, value) in stored ?? new JsonObject())
                if (record[name] == null) record[name] = value?.DeepClone();
            await _db.PutRecord(typeof(T).Name, key, record);
        }
        finally
        {
            if (lockOption) _writeLock.Release();
        }
        return key;
    }
}
