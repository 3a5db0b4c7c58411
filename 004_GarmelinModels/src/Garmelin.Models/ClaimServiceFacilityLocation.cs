/*
 * Identifies a service facility by name, NPI and address.
 */
namespace Garmelin.Models
{
    public class ClaimServiceFacilityLocation
    {
        public string Name { get; set; }
        public string Npi { get; set; }
        public SimpleAddress Address { get; set; }
    }
}
