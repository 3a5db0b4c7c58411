/*
 * Pairs a type-of-service code with its description.
 */
namespace Garmelin.Models
{
    public class TypeOfService
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
