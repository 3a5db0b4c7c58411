/*
 * A provider location row whose Distance is computed from its address coordinates to a reference
 * point set on the model.
 */
using Garmelin.Common;

namespace Garmelin.Models.ViewModels
{
    public class ProviderLocationModel
    {
        public string BillingProviderName { get; set; }
        public string LocationName { get; set; }
        public SimpleAddress Address { get; set; }
        public string Id { get; set; }

        public double DistanceToLat { get; set; }
        public double DistanceToLng { get; set; }

        public double Distance
        {
            get
            {
                return Geo.Distance(Address.Lat.ToDouble(), Address.Lng.ToDouble(), DistanceToLat, DistanceToLng, 'M');
            }
        }
    }
}
