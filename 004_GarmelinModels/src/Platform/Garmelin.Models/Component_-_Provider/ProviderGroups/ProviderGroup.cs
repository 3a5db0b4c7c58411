/*
 * A named group entity that holds a list of provider references.
 */
using System.Collections.Generic;

namespace Garmelin.Models
{
    public class ProviderGroup : BaseEntity
    {
        public string Name { get; set; }
        public List<ProviderInfo> Providers { get; set; }

        public ProviderGroup() { }
    }
}
