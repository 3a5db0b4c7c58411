/*
 * Lookup entry for a disenrollment reason: name, description, numeric code, voluntary flag.
 */
using Garmelin.Master.Common.Interfaces;

namespace Garmelin.Models
{
    public class DisenrollmentReason : BaseEntity
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int Code { get; set; }
        public bool Voluntary { get; set; }
    }
}
