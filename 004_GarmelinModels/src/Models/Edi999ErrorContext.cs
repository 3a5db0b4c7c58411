/*
 * Pairs a name with a reference for one EDI 999 error context.
 */
namespace Garmelin.Models
{
    public class Edi999ErrorContext
    {
        public string Name { get; set; }
        public string Reference { get; set; }
    }
}
