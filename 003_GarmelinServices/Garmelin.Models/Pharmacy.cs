/*
 * A pharmacy's name, address and phone, kept as an entity.
 */
namespace Garmelin.Models
{
    public class Pharmacy : BaseEntity
    {
        public string Name { get; set; }
        public SimpleAddress Address { get; set; }
        public string Phone { get; set; }
    }
}
