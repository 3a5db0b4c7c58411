/*
 * Holds a selected billing provider's name and id.
 */
namespace Garmelin.Models.ViewModels
{
    public class SelectedBillingProvider
    {
        public SelectedBillingProvider() { }
        /// <summary>
        /// A null provider, or null values on it, become empty strings, so neither property is null
        /// after this constructor runs.
        /// </summary>
        public SelectedBillingProvider(BillingProviderInfo billingProvider)
        {
            Name = billingProvider?.Name ?? string.Empty;
            Id = billingProvider?.Id ?? string.Empty;
        }

        public string Name { get; set; }
        public string Id { get; set; }
    }
}
