using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Xunit;
using Microsoft.Extensions.Logging.Abstractions;
using TG.Blazor.IndexedDB;

namespace Garmelin.Tests.Services;

// Offline work: a member downloaded from the API lands in the browser's store (ClientDbService).
public class OfflineApiServiceTests
{
    [Fact]
    public async Task Download_keeps_the_member_assessments_medications_and_unsigned_documents()
    {
        var api = new FakeApi();
        var info = new MemberInfo { Id = "members/1", LastName = "Doe" };
        api.Answer = url => url switch
        {
            "Member/members%2F1" or "Member/members/1" => FakeApi.Json(new Result<Member>(data: new Member { Id = "members/1", LastName = "Doe" })),
            _ when url.StartsWith("Assessment/ByMember") => FakeApi.Json(new Result<List<Assessment>>(data: new()
                { new Assessment { Id = "assessments/1", Member = info, Form = new Form { Name = "LTC (RN)" } } })),
            _ when url.StartsWith("Document/Unsigned") => FakeApi.Json(new Result<List<UnsignedDocument>>(data: new()
                { new UnsignedDocument { Id = "documents/1", Document = new Document { Member = info } } })),
            _ => FakeApi.Json(new Result<MedicationList>(data: null)),
        };
        var http = api.Client();
        var apiService = new ApiService(http, new NotificationService(), NullLogger<ApiService>.Instance, new FakeClientFactory(http));
        var db = new ClientDbService(new IndexedDBManager());
        var offline = new OfflineApiService(apiService, new NotificationService(), NullLogger<OfflineApiService>.Instance, db, new FakeAuthState("pat@clinic.test"));

        await offline.DownloadMember("members/1", _ => { });

        Assert.Equal("Doe", (await db.Get<Member>("members/1")).LastName);
        Assert.Equal("assessments/1", Assert.Single(await db.Query<Assessment>("MemberId", "members/1")).Id);
        Assert.Equal("documents/1", Assert.Single(await db.Query<UnsignedDocument>("MemberId", "members/1")).Id);
        var medications = Assert.Single(await db.Query<MedicationList>("MemberId", "members/1"));
        Assert.NotNull(medications.PullDate);
        Assert.Equal("members/1", (await offline.GetAsync<Assessment>(new Dictionary<string, string> { { "MemberId", "members/1" } })).Member.Id);
    }
}
