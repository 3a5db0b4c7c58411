/*
 * Carries the email, token and password for a provider user's password change.
 */
namespace Garmelin.Models.ViewModels
{
    public class ProviderUserPasswordChange
    {
        public string Email { get; set; }
        public string Token { get; set; }
        public string Password { get; set; }
    }
}
