/*
 * A network entity with a name, and the date-bounded assignment of a network by id and name.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Garmelin.Models
{
    public class ProviderNetwork : BaseEntity
    {
        public string Name { get; set; }

        public ProviderNetwork() { }
    }

    public class AssignedProviderNetwork
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
