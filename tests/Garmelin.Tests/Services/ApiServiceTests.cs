/*
 * Runs the same request tests against ApiService and ProviderApiService over FakeApi, which
 * records each request as "METHOD path" and answers through a function the test can set. Both
 * services must build the same URLs, return data and copy a new id back onto a saved entity. They
 * must also report saved, failed and error results through the shared NotificationService. The
 * services differ in one checked place: on a failed paged search the library host's service
 * returns an empty page and the portal's returns null. Only the portal's service turns a redirect
 * into a sign-out.
 */
using System.Net;
using Garmelin.Common;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Xunit;
using Microsoft.Extensions.Logging.Abstractions;

namespace Garmelin.Tests.Services;

// ApiService (library host) and ProviderApiService (portal): the URLs they build and how they treat the answers.
public class ApiServiceTests
{
    /// <summary>
    /// Each theory runs once per implementation, passing its class name to Make.
    /// </summary>
    public static TheoryData<string> Kinds => new() { nameof(ApiService), nameof(ProviderApiService) };

    private readonly FakeApi _api = new();
    private readonly NotificationService _notifications = new();

    /// <summary>
    /// Both services share one FakeApi client and one NotificationService, so requests and messages
    /// from either service appear in the same lists.
    /// </summary>
    private IApiService Make(string kind)
    {
        var http = _api.Client();
        return kind == nameof(ApiService)
            ? new ApiService(http, _notifications, NullLogger<ApiService>.Instance, new FakeClientFactory(http))
            : new ProviderApiService(http, new PublicClient(http), _notifications, NullLogger<ProviderApiService>.Instance, null);
    }

    [Theory, MemberData(nameof(Kinds))]
    public async Task Builds_urls_from_type_id_action_and_parameters(string kind)
    {
        var service = Make(kind);
        var parameters = new PharmacyParameters { Take = 10, SearchString = "ab" };

        await service.GetAsync<Member>("m1");
        await service.GetAsync<Member, MemberInfo>("m1", "detail", new Dictionary<string, string> { { "a", "1" } });
        await service.GetListAsync<Assessment>(new Dictionary<string, object> { { "memberId", "m1" } }, "ByMember");
        await service.SearchPagedAsync<Pharmacy, MedicationPharmacyModel>(parameters, "search");
        await service.SearchAsync<Pharmacy>(parameters);
        await service.PutAsync(new MedicationList(), "merge");
        await service.PatchAsync<Member, string>("m1", "x", "status", new Dictionary<string, string> { { "a", "1" } });
        await service.PostAsync<Member>("recalc", new Dictionary<string, string> { { "a", "1" } });
        await service.PostActionAsync<Member, string>("go");
        await service.DeleteAsync<Member>("m1");
        await service.GetBytesAsync<Document>("d1", "download");

        // Requests are unescaped before comparing, so the parameter strings match ToString's
        // output. PatchAsync is expected as a PUT, PostActionAsync on Member/action, and
        // GetListAsync's dictionary as a query string.
        Assert.Equal(new[]
        {
            "GET Member/m1",
            "GET Member/m1/detail?a=1",
            "GET Assessment/ByMember?memberId=m1",
            $"GET Pharmacy/search?{parameters}",
            $"GET Pharmacy?{parameters}",
            "PUT MedicationList/merge",
            "PUT Member/m1/status?a=1",
            "POST Member/recalc?a=1",
            "POST Member/action",
            "DELETE Member/m1",
            "GET Document/d1/download",
        }, _api.Requests.Select(Uri.UnescapeDataString));
    }

    [Theory, MemberData(nameof(Kinds))]
    public async Task Success_returns_the_data_copies_the_new_id_and_says_saved(string kind)
    {
        var service = Make(kind);
        // Answers by path: a Member for GET Member/…, a bare Result with an id for the PUT.
        _api.Answer = url => url.StartsWith("Member/")
            ? FakeApi.Json(new Result<Member>(data: new Member { Id = "m1", LastName = "Doe" }))
            : FakeApi.Json(new Result(id: "medicationlists/7"));
        var list = new MedicationList();

        var member = await service.GetAsync<Member>("m1");
        var result = await service.PutAsync(list);

        Assert.Equal("Doe", member.LastName);
        Assert.True(result.Success);
        // PutAsync writes the id the server returns back onto the list it saved.
        Assert.Equal("medicationlists/7", list.Id);
        // The type name is split into words in the message: "Medication List saved. ".
        Assert.Equal(new NotificationMessage("Medication List saved. ", "success"), Assert.Single(_notifications.Messages));
    }

    [Theory, MemberData(nameof(Kinds))]
    public async Task An_error_result_is_reported(string kind)
    {
        var service = Make(kind);
        _api.Answer = _ => FakeApi.Json(new Result(success: false, message: "Locked."));

        var result = await service.PutAsync(new MedicationList());

        Assert.False(result.Success);
        // An answer of success false, even with status OK, counts as an error and gives one error
        // notification.
        Assert.Equal("error", Assert.Single(_notifications.Messages).ThemeColor);
    }

    [Theory, MemberData(nameof(Kinds))]
    public async Task A_failed_status_is_reported_and_gives_no_data(string kind)
    {
        var service = Make(kind);
        // Every request now gets a 500.
        _api.Answer = _ => new HttpResponseMessage(HttpStatusCode.InternalServerError);

        Assert.Null(await service.GetAsync<Member>("m1"));
        Assert.Null(await service.PutAsync(new MedicationList()));
        var page = await service.SearchPagedAsync<Pharmacy, MedicationPharmacyModel>(new PharmacyParameters());

        // the library host's client answers an empty page, the portal's none
        Assert.Equal(kind == nameof(ApiService), page != null && !page.Data.Any());
        Assert.Contains(new NotificationMessage("Error saving MedicationList.", "error"), _notifications.Messages);
        // A failed read also may notify, but every message must be an error.
        Assert.All(_notifications.Messages, m => Assert.Equal("error", m.ThemeColor));
    }

    [Fact]
    public async Task Provider_client_answers_a_redirect_by_signing_out()
    {
        var service = Make(nameof(ProviderApiService));
        // A 302 Found is not followed by the client, so the service sees it as a redirect.
        _api.Answer = _ => new HttpResponseMessage(HttpStatusCode.Found);

        var exception = await Assert.ThrowsAsync<RedirectException>(() => service.GetAsync<Member>("m1"));

        // The service throws a RedirectException to "logout" and says the session expired.
        Assert.Equal("logout", exception.Url);
        Assert.Equal("Your session has expired.", Assert.Single(_notifications.Messages).Text);
    }
}
