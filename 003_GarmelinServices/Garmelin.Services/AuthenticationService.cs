/*
 * Finds the current AppUser by reading the authentication state and then querying the API's user
 * list with the claimed email.
 */
using Garmelin.Models;
using Microsoft.AspNetCore.Components.Authorization;

namespace Garmelin.Services;

// The signed-in staff user: the email of the sign-in (preferred_username) looked up among the AppUsers of the API.
public class AuthenticationService
{
    private readonly IApiService _apiService;
    private readonly AuthenticationStateProvider _authenticationStateProvider;

    public AuthenticationService(IApiService apiService, AuthenticationStateProvider authenticationStateProvider)
    {
        _apiService = apiService;
        _authenticationStateProvider = authenticationStateProvider;
    }

    public async Task<AppUser> GetCurrentUser()
    {
        var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();
        // Any of these gives null without calling the API: there is no user, there are no claims,
        // or there is no preferred_username claim.
        var email = authState.User?.Claims.FirstOrDefault(c => c.Type == "preferred_username")?.Value;
        if (string.IsNullOrEmpty(email)) return null;
        var users = await _apiService.GetListAsync<AppUser>(new Dictionary<string, object> { { "email", email } });
        // The API result is checked again for an exact, case-insensitive email match, so a list
        // without that match gives null.
        return users?.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
    }
}
