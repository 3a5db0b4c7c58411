/*
 * Models rendering providers with their billing-provider assignments and credentials, and billing
 * providers. It also has the Info classes other records embed as copies of either, a service
 * location with its address, and dated assignment entries.
 */
namespace Garmelin.Models;

public class Provider : BaseEntity
{
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    public string Npi { get; set; }
    public List<AssignedBillingProvider> BillingProviders { get; set; } = new();
    public List<ProviderCredential> Credentials { get; set; } = new();
}

public class ProviderCredential
{
    public DateTime EffectiveDate { get; set; }
    public CredentialStatus Status { get; set; }
}

public class ProviderInfo
{
    public ProviderInfo() { }
    /// <summary>
    /// Accepts a null provider and then leaves every field null. State and MedicareLocality are
    /// never filled here and must be set separately.
    /// </summary>
    public ProviderInfo(Provider provider)
    {
        Id = provider?.Id;
        Name = provider?.FullName();
        Npi = provider?.Npi;
    }

    public string Id { get; set; }
    public string Name { get; set; }
    public string Npi { get; set; }
    public string State { get; set; }
    public string MedicareLocality { get; set; }
}

public class BillingProvider : BaseEntity
{
    public string Name { get; set; }
    public string Npi { get; set; }
    public string TaxId { get; set; }
    public string Taxonomy { get; set; }
}

public class BillingProviderInfo
{
    public BillingProviderInfo() { }
    /// <summary>
    /// A null billing provider gives an Info whose five fields are all null.
    /// </summary>
    public BillingProviderInfo(BillingProvider billingProvider)
    {
        Id = billingProvider?.Id;
        Name = billingProvider?.Name;
        Npi = billingProvider?.Npi;
        TaxId = billingProvider?.TaxId;
        Taxonomy = billingProvider?.Taxonomy;
    }

    public string Id { get; set; }
    public string Name { get; set; }
    public string Npi { get; set; }
    public string TaxId { get; set; }
    public string Taxonomy { get; set; }

    /// <summary>
    /// Only Id and Name come across, so Npi, TaxId and Taxonomy stay null. Because the conversion
    /// is implicit, a plain assignment drops them with no cast in sight.
    /// </summary>
    public static implicit operator BillingProviderInfo(ViewModels.SelectedBillingProvider selected) =>
        selected == null ? null : new BillingProviderInfo { Id = selected.Id, Name = selected.Name };
}

public class ServiceLocation
{
    public string Name { get; set; }
    public string Npi { get; set; }
    public SimpleAddress Address { get; set; }
}

public class ProviderMapDetail { }

public class AssignedBenefitCategory
{
    public DateTime StartDate { get; set; }
    public DateTime? EndDate { get; set; }
}

public class AssignedBillingProvider
{
    public string Id { get; set; }
    public string Name { get; set; }
    public DateTime FromDate { get; set; }
    public DateTime? ToDate { get; set; }
}
