/*
 * A prescriber's first and last name, address and phone, kept as an entity.
 */
namespace Garmelin.Models
{
    public class Prescriber : BaseEntity
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public SimpleAddress Address { get; set; }
        public string Phone { get; set; }
    }
}
