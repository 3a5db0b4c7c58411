/*
 * Search-result row for a billing provider, with its identifiers, address, taxonomy and service
 * locations.
 */
using System.Collections.ObjectModel;

namespace Garmelin.Models.ViewModels;

public class BillingProviderSearchModel
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Npi { get; set; }
    public bool Active { get; set; }
    public ObservableCollection<ServiceLocation> ServiceLocations { get; set; }
    /// <summary>
    /// Computed from Id each time it is read.
    /// </summary>
    public string IdShort => Id.ToShortId();
    public string TaxId { get; set; }
    public string Taxonomy { get; set; }
    public SimpleAddress Address { get; set; }
    public string ExternalId { get; set; }
    public string AccountingId { get; set; }
}
