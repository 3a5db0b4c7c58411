/*
 * A specialty entity made of a code and its description.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garmelin.Models
{
    public class ProviderSpecialty : BaseEntity
    {
        public string Code { get; set; }

        public string Description { get; set; }

        public ProviderSpecialty() { }
    }
}
