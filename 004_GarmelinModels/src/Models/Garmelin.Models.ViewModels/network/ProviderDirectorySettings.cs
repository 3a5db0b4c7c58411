/*
 * Holds a payer name and lists of counties, languages and distinct friendly service names for a
 * provider directory.
 */
namespace Garmelin.Models.ViewModels
{
    public class ProviderDirectorySettings
    {
        public string PayerName { get; set; }
        public List<string> Counties { get; set; }
        public List<string> Languages { get; set; }
        public List<string> DistinctFriendlyServiceNames { get; set; }
    }
}
