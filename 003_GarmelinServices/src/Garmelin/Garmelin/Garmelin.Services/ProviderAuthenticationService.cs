/*
 * Resolves the signed-in provider's user profile and caches it in browser session storage under
 * the "user" key. The e-mail is taken from the "preferred_username" claim of the current
 * authentication state and is sent as a query value to the provider user endpoints. Initialize
 * depends on GetAuthenticatedProviderUser filling that cache before it reads User back from
 * storage.
 */
using Blazored.SessionStorage;
using Garmelin.Models.ViewModels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;

namespace Garmelin.Services
{
    public class ProviderAuthenticationService : IProviderAuthenticationService
    {
        private readonly IHttpService _httpService;
        private readonly NavigationManager _navigationManager;
        private readonly ISessionStorageService _sessionStorageService;
        private readonly AuthenticationStateProvider _authenticationStateProvider;

        /// <summary>
        /// Set only by Initialize, from the session entry, and stays null until Initialize has run.
        /// </summary>
        public AuthenticatedProviderUser User { get; private set; }

        public ProviderAuthenticationService(
            IHttpService httpService,
            NavigationManager navigationManager,
            ISessionStorageService sessionStorageService,
AuthenticationStateProvider authenticationStateProvider)
        {
            _httpService = httpService;
            _navigationManager = navigationManager;
            _sessionStorageService = sessionStorageService;
            _authenticationStateProvider = authenticationStateProvider;
        }

        public async Task Initialize()
        {
            // Called first so that on a cache miss the user is fetched and written to session
            // storage, so the read on the next line finds that same entry.
            await GetAuthenticatedProviderUser();
            User = await _sessionStorageService.GetItemAsync<AuthenticatedProviderUser>("user");
        }

        public async Task<AuthenticatedProviderUser> GetAuthenticatedProviderUser()
        {
            try
            {
                AuthenticatedProviderUser user = null;
                var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();

                // Null when the state, its principal or the claim is absent. Interpolated into the
                // URL below, a null becomes an empty string, which gives "email=" with no value.
                string? email = authState?.User?.Claims?.FirstOrDefault(c => c.Type == "preferred_username")?.Value;

                // The session cache takes priority: once an entry exists no request is made, so a
                // different claim later in the same session does not refresh it.
                user = await _sessionStorageService.GetItemAsync<AuthenticatedProviderUser>("user");

                if (user == null)
                {
                    user = await _httpService.Get<AuthenticatedProviderUser>($"provideruser/GetProviderUser?email={email}");
                    
                    await _sessionStorageService.SetItemAsync("user", user);
                }

                return user;
            }
            catch (Exception? ex)
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception they would see without the try block.
                throw;
            }
        }

        public async Task<bool> ProviderPortalUserExists()
        {
            // Asks the server on every call, and nothing is cached, unlike
            // GetAuthenticatedProviderUser.
            var authState = await _authenticationStateProvider.GetAuthenticationStateAsync();

            string? email = authState?.User?.Claims?.FirstOrDefault(c => c.Type == "preferred_username")?.Value;

            var exists = await _httpService.Get<bool>($"provideruser/ProviderPortalUserExists?email={email}");

            return exists;
        }

    }
}
