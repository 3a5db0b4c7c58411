/*
 * Exposes the authenticated provider user as a property and an async lookup, plus Initialize and a
 * check that a portal user exists.
 */
using Garmelin.Models.ViewModels;
using System.Threading.Tasks;

namespace Garmelin.Services
{
    public interface IProviderAuthenticationService
    {
        AuthenticatedProviderUser User { get; }
        Task Initialize();
        Task<AuthenticatedProviderUser> GetAuthenticatedProviderUser();
        Task<bool> ProviderPortalUserExists();
    }
}
