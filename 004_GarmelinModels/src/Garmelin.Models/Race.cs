/*
 * Lookup entity holding only a name beyond BaseEntity's members.
 */
using Garmelin.Master.Common.Interfaces;

namespace Garmelin.Models
{
    public class Race : BaseEntity
    {
        public string Name { get; set; }
    }
}
