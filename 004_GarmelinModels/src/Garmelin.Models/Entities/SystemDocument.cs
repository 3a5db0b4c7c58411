/*
 * Holds a system document's required name and category, plus a flag for the provider site.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class SystemDocument : BaseEntity
    {
        [Required]
        public string Name { get; set; }
        [Required]
        public string Category { get; set; }
        public bool ProviderSite { get; set; }
    }
}
