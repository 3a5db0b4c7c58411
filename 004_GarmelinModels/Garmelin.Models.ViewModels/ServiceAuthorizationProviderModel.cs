/*
 * Carries one authorization's id, member, number, service and provider text, optional start and
 * stop dates, and the latest approved frequency as a flat row for display.
 */
namespace Garmelin.Models.ViewModels;

/// <summary>A service authorization as a provider's list shows it.</summary>
public class ServiceAuthorizationProviderModel
{
    public string Id { get; set; }
    public MemberInfo Member { get; set; }
    public string AuthorizationNumber { get; set; }
    public string ServiceDisplay { get; set; }
    public string ProviderName { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? StopDate { get; set; }
    public AuthorizationFrequency LatestApprovedFrequency { get; set; }
}
