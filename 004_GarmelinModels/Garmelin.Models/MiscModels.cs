/*
 * Small data holders: the sender and recipient shape used by messages, built from a signed-in
 * provider user; a member group and its id-and-name reference; a payment batch reference; and a
 * flat service authorization row with several display strings.
 */
using Garmelin.Models.ViewModels;

namespace Garmelin.Models;

public class MessageUser
{
    public MessageUser() { }

    public MessageUser(AuthenticatedProviderUser user)
    {
        // Trimming removes the gap when one name part is missing: a null first name and last name
        // L gives " L", then "L". Both missing gives an empty string, not null.
        Name = $"{user.FirstName} {user.LastName}".Trim();
        Email = user.Username;
        TimeZone = user.TimeZone;
        BillingProviderName = user.PrimaryBillingProvider?.Name;
        // A null list makes this null > 1, which is false, so no list and a one-entry list both
        // read as a single billing provider.
        MultipleBillingProviders = user.BillingProviders?.Count > 1;
    }

    public string Name { get; set; }
    public string Email { get; set; }
    public string TimeZone { get; set; }
    public string BillingProviderName { get; set; }
    public bool MultipleBillingProviders { get; set; }

    /// <summary>
    /// The cast maps null to null, where going through the constructor would throw on the first
    /// dereference of user.
    /// </summary>
    public static explicit operator MessageUser(AuthenticatedProviderUser user) => user == null ? null : new MessageUser(user);
}

public class MemberGroup : BaseEntity
{
    public string Name { get; set; }
}

public class MemberGroupInfo
{
    public string Id { get; set; }
    public string Name { get; set; }
}

public class PaymentBatchInfo
{
    public string Id { get; set; }
}

public class ServiceAuthorizationSearchModel
{
    public string Id { get; set; }
    public string IdShort { get; set; }
    public string AuthorizationNumber { get; set; }
    public CodeRange CodeRange { get; set; }
    public UnitDefinition? UnitDefinition { get; set; }
    public string ProviderName { get; set; }
    public string ProviderDisplay { get; set; }
    public string CodeRangeProviderDisplay { get; set; }
    public string FrequencyDisplay { get; set; }
    public decimal CostPerUnit { get; set; }
    public string Status { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? StopDate { get; set; }
    public BenefitPlanInfo BenefitPlan { get; set; }
}
