/*
 * Holds remembered inputs for the member search and the provider search.
 */
using Garmelin.Common.Extensions;

namespace Garmelin.Models.ViewModels
{
    public class MemberSearchState
    {
        /// <summary>
        /// A public field, not a property like the other members here.
        /// </summary>
        public string SearchString;
        public bool Active { get; set; }
        public string Plan { get; set; }
    }

    public class ProviderSearchState
    {
        public string SearchString { get; set; }
        public string Status { get; set; }
    }
}
