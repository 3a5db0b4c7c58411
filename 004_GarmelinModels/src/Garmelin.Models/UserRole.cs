/*
 * A named user role, flagged as a provider site or not, holding its list of area access grants.
 */
using System.Collections.ObjectModel;

namespace Garmelin.Models
{
    public class UserRole : BaseEntity
    {
        public string Name { get; set; }
        public bool IsProviderSite { get; set; }
        public ObservableCollection<SecureAreaAccess> SecureAreaAccessesList { get; set; }
    }
}
