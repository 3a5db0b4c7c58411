namespace Garmelin.Models.ViewModels;

/// <summary>A provider as the provider pickers list it.</summary>
public class ProviderSearchModel
{
    public string Id { get; set; }
    public string IdShort => Id.ToShortId();
    public string Name { get; set; }
    public ProviderStatus Status { get; set; }
    public string Npi { get; set; }
    public string State { get; set; }
    public string MedicareLocality { get; set; }
    public List<AssignedBillingProvider> BillingProviders { get; set; }
}

/// <summary>A provider contracted for a service code, with its rate and counties.</summary>
public class ProviderSearchAuthModel
{
    public string Id { get; set; }
    public string IdShort => Id.ToShortId();
    public string Name { get; set; }
    public Address Address { get; set; }
    public List<string> Counties { get; set; }
    public decimal? CostPerUnit { get; set; }
}
