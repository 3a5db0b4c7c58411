/*
 * Tests session-backed state for two services. ProviderStateServiceV2 handles recent members,
 * billing-provider selection and permissions loaded from the secure-area list. The library
 * StateService handles member pinning. Each test gets a fresh FakeApi whose Answer is set by
 * SignIn before InitAsync runs, and storage goes through an in-memory sessionStorage.
 */
using Blazored.SessionStorage;
using Garmelin.Models;
using Garmelin.Models.ViewModels;
using Garmelin.Services;
using Xunit;
using Microsoft.Extensions.Logging.Abstractions;

namespace Garmelin.Tests.Services;

// The portal's ProviderStateServiceV2 and the library host's StateService, over the session-storage stand-in.
public class StateServiceTests
{
    private readonly FakeApi _api = new();
    private readonly SessionStorageService _session = new(new FakeSessionStorage());

    /// <summary>
    /// Every call builds a new state over the same FakeApi and session storage.
    /// </summary>
    private ProviderStateServiceV2 ProviderState() =>
        new(new HttpService(_api.Client()), _session, _session, null, new ProviderStateContainer());

    /// <summary>
    /// Builds a member with Id "members/n" and last name "Ln", so ordering assertions can compare
    /// Ids.
    /// </summary>
    private static Member Member(int n) => new() { Id = $"members/{n}", FirstName = "F", LastName = $"L{n}" };

    private AuthenticatedProviderUser SignIn(ProviderStateServiceV2 state)
    {
        var user = new AuthenticatedProviderUser
        {
            Username = "pat@clinic.test",
            PrimaryBillingProvider = new BillingProviderInfo { Id = "billingproviders/1", Name = "North Clinic" },
        };
        // The secure-area request gets two entries, Messages at Read and MemberList at None. Every
        // other URL gets a default SystemSettings. SignIn does not call InitAsync; the tests do
        // that themselves.
        _api.Answer = url => url.StartsWith("ProviderUser/GetSecureAreaList")
            ? FakeApi.Json(new[] { new SecureAreaAccess(SecureArea.Messages, AccessLevel.Read), new SecureAreaAccess(SecureArea.MemberList, AccessLevel.None) })
            : FakeApi.Json(new SystemSettings());
        state.CurrentUser = user;
        return user;
    }

    [Fact]
    public async Task Recent_members_keep_the_last_five_without_repeats()
    {
        var state = ProviderState();
        // Selects members 1 to 7 and then 7 again. With a limit of five, 1 and 2 drop out, leaving
        // 3 to 7. Reselecting 7 adds no second copy and leaves 7 last.
        for (var n = 1; n <= 7; n++) await state.SelectMember(Member(n));
        await state.SelectMember(Member(7));

        Assert.Equal(new[] { "members/3", "members/4", "members/5", "members/6", "members/7" }, state.RecentMembers.Select(m => m.Id));
        Assert.Equal("members/7", state.SelectedMember.Id);
    }

    [Fact]
    public async Task Init_selects_the_users_primary_billing_provider_and_another_can_be_selected()
    {
        var state = ProviderState();
        SignIn(state);

        // With no provider selected yet, InitAsync picks the user's PrimaryBillingProvider.
        await state.InitAsync();
        Assert.Equal("billingproviders/1", state.SelectedBillingProvider.Id);

        await state.SelectBillingProvider(new BillingProviderInfo { Id = "billingproviders/2", Name = "South Clinic" });
        Assert.Equal(("billingproviders/2", "South Clinic"), (state.SelectedBillingProvider.Id, state.SelectedBillingProvider.Name));
    }

    [Fact]
    public async Task Permissions_and_read_only_come_from_the_users_secure_area_list()
    {
        var state = ProviderState();
        SignIn(state);
        // Before InitAsync the secure-area list is not loaded, so even the granted Messages Read
        // check is false.
        Assert.False(state.HasPermission(SecureArea.Messages, AccessLevel.Read));

        await state.InitAsync();
        // Viewed through IStateService, which offers the one-argument HasPermission overload.
        IStateService service = state;

        // The list is requested with the username in the query string, recorded relative to the
        // API root.
        Assert.Contains("GET ProviderUser/GetSecureAreaList?email=pat@clinic.test", _api.Requests);
        Assert.True(state.SecurityIsLoaded());
        Assert.True(state.HasPermission(SecureArea.Messages, AccessLevel.Read));
        Assert.True(service.HasPermission(SecureArea.Messages));
        Assert.False(state.HasPermission(SecureArea.Messages, AccessLevel.Write));
        // MemberList was granted AccessLevel.None, so the one-argument check is false.
        Assert.False(service.HasPermission(SecureArea.MemberList));
        // HasReadOnly is true for both areas, the one granted None and the one granted Read.
        Assert.True(state.HasReadOnly(SecureArea.MemberList));
        Assert.True(state.HasReadOnly(SecureArea.Messages));
    }

    [Fact]
    public async Task Library_state_pins_at_most_three_members_and_unpins()
    {
        // The library StateService takes the HttpClient directly rather than an HttpService.
        var state = new StateService(_api.Client(), _session, _session, NullLogger<StateService>.Instance);
        for (var n = 1; n <= 3; n++) await state.PinMember(Member(n));
        // Pinning an already pinned member changes nothing, so the list stays 1, 2, 3.
        await state.PinMember(Member(2));
        Assert.Equal(new[] { "members/1", "members/2", "members/3" }, state.PinnedMembers.Select(m => m.Id));

        // A fourth pin drops the oldest: [1,2,3] becomes [2,3,4], and unpinning 3 leaves [2,4].
        await state.PinMember(Member(4));
        await state.UnPinMember(Member(3));

        Assert.Equal(new[] { "members/2", "members/4" }, state.PinnedMembers.Select(m => m.Id));
    }
}
