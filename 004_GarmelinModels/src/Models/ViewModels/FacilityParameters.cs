/*
 * Facility search filter with one-based paging and ordering, serialized to a query string by
 * ToString.
 */
using Garmelin.Models.Parameters;

namespace Garmelin.Models.ViewModels
{
    public class FacilityParameters : IPagedQueryParameters, IOrderedQueryParameters
    {
        public string LivingSituationLocationId { get; set; }
        public string SearchString { get; set; }
        public string OrderBy { get; set; }
        public int CurrentPage { get; set; } = 1;
        /// <summary>
        /// Take has no default here, so it is 0 unless set, and Skip is then 0 on every page.
        /// </summary>
        public int Take { get; set; }
        public int Skip => (CurrentPage - 1) * Take;

        public override string ToString()
        {
            return
                $"Take={Take}&CurrentPage={CurrentPage}&OrderBy={OrderBy}&SearchString={SearchString}&LivingSituationLocationId={LivingSituationLocationId}";
        }
    }
}
