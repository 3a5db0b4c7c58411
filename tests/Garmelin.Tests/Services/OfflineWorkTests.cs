/*
 * Runs a full offline round trip against the in-process API. A member is downloaded while the API
 * is up, then the Outage handler makes every request fail. The member, their assessments, an
 * unsigned document and the settings are then read back from the local store, and a medication
 * list is edited offline. After the API returns, UploadMember pushes the edit, which the test
 * checks in the server store together with the local copy being cleared.
 */
using System.Text.Json;
using Blazored.SessionStorage;
using Garmelin.Models;
using Garmelin.Services;
using Garmelin.Tests.Portal;
using GarmelinApi;
using Microsoft.Extensions.Logging.Abstractions;
using TG.Blazor.IndexedDB;
using Xunit;

namespace Garmelin.Tests.Services;

// S2 as a host joins the offline services over the stand-in API in-process: OfflineStateService and OfflineApiService on ApiService and
// ClientDbService (the IndexedDB stand-in). "The API stopped": every request of the host's HttpClients fails.
public class OfflineWorkTests : IDisposable
{
    /// <summary>
    /// The in-process API host. Its Store is read at the end to see what the upload wrote
    /// server-side.
    /// </summary>
    private readonly PortalApi _api = new();
    private readonly Outage _outage = new();

    /// <summary>
    /// Sits in the client's handler pipeline. While Down is true it throws before the request
    /// reaches the server; otherwise it forwards the request unchanged.
    /// </summary>
    private sealed class Outage : DelegatingHandler
    {
        public bool Down { get; set; }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token) =>
            Down ? throw new HttpRequestException("The API is stopped.") : base.SendAsync(request, token);
    }

    [Fact]
    public async Task S2_a_downloaded_member_is_read_offline_and_its_medication_change_uploaded()
    {
        // One client serves ApiService, both state services and the client factory, so flipping
        // _outage.Down cuts off or restores all of them at once.
        var http = _api.CreateDefaultClient(new Uri("http://localhost/api/"), _outage);
        var notifications = new NotificationService();
        var apiService = new ApiService(http, notifications, NullLogger<ApiService>.Instance, new FakeClientFactory(http));
        var db = new ClientDbService(new IndexedDBManager());
        var session = new SessionStorageService(new FakeSessionStorage());
        var offline = new OfflineApiService(apiService, notifications, NullLogger<OfflineApiService>.Instance, db, new FakeAuthState(Library.LibraryTestContext.Helen));
        // The same SessionStorageService instance fills both storage parameters.
        var online = new OfflineStateService(http, session, session, db, apiService);
        // Initialised while online, so its Settings serve as the expected values for the offline
        // instance below.
        await online.InitAsync();

        // The progress callback is ignored. The assertion after it checks that downloading raised
        // no error notification.
        await offline.DownloadMember("member-1001", _ => { });
        Assert.DoesNotContain(notifications.Messages, m => m.ThemeColor == "error");

        _outage.Down = true;
        // A fresh instance built during the outage has to load its settings without the API. Its
        // doc type names must match the ones fetched online.
        var state = new OfflineStateService(http, session, session, db, apiService);
        await state.InitAsync();
        Assert.Equal(online.Settings.DocTypeList.Select(t => t.Name), state.Settings.DocTypeList.Select(t => t.Name));
        var member = await offline.GetAsync<Member>("member-1001");
        Assert.Equal("Harper", member.LastName);
        var assessments = await offline.GetListAsync<Assessment, Assessment>(new Dictionary<string, object> { { "MemberId", "member-1001" } });
        // Order() makes the comparison independent of the order in which the local store returns
        // records.
        Assert.Equal(new[] { "assessment-701", "assessment-702", "assessment-704", "assessment-705" }, assessments.Select(a => a.Id).Order());
        Assert.Contains("Comprehensive Assessment (RN)", assessments.Select(a => a.Form.Name));
        // Exactly one unsigned document is stored for the member, found through the MemberId
        // query.
        var unsigned = Assert.Single(await db.Query<UnsignedDocument>("MemberId", "member-1001"));
        Assert.Equal(("document-1104", "Consent", true), (unsigned.Document.Id, unsigned.DocType.Name, unsigned.DocType.MemberSignable));
        // The stored attachment must equal the server's file bytes for document-1104.
        Assert.Equal(_api.Store.File("document-1104"), unsigned.Attachment);
        var medications = await offline.GetAsync<MedicationList>(new Dictionary<string, string> { { "MemberId", "member-1001" } });
        medications.Medications.Add(new Medication { Name = "Vitamin D", Purpose = "Bone health" });
        // This put happens while the API is down, yet the medication appears server-side only
        // after UploadMember. That shows the edit was kept locally until upload.
        await offline.PutAsync(medications, suppressSuccessNotification: true);

        _outage.Down = false;
        await offline.UploadMember(member, _ => { });

        Assert.DoesNotContain(notifications.Messages, m => m.ThemeColor == "error");
        var stored = _api.Store.Find("MedicationList", "medicationlist-1001").Deserialize<MedicationList>(Js.Web);
        Assert.Contains("Vitamin D", stored.Medications.Select(m => m.Name));
        // After a successful upload, the member record is gone from the local store.
        Assert.Null(await db.Get<Member>("member-1001"));
    }

    /// <summary>
    /// xUnit builds a new class instance per test and calls Dispose after it, so each test gets its
    /// own API host.
    /// </summary>
    public void Dispose() => _api.Dispose();
}
