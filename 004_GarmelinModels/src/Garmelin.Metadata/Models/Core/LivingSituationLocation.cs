/*
 * Defines the living-situation location entity and a smaller info snapshot of it for embedding in
 * other records, such as LivingSituation. The snapshot is built through the copying constructor or
 * the explicit cast. It keeps Id, Name and IsFacility and leaves out Active.
 */
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    public class LivingSituationLocation: BaseEntity
    {
        public string Name { get; set; }

        [Display(Name = "Facility")]
        public bool IsFacility { get; set; }
        public bool Active { get; set; }
    }

    public class LivingSituationLocationInfo
    {
        public LivingSituationLocationInfo() { }
        /// <summary>
        /// Copies the three fields, with Id coming from BaseEntity. A null argument throws
        /// NullReferenceException.
        /// </summary>
        public LivingSituationLocationInfo(LivingSituationLocation livingSituationLocation)
        {
            Id = livingSituationLocation.Id;
            Name = livingSituationLocation.Name;
            IsFacility = livingSituationLocation.IsFacility;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public bool IsFacility { get; set; }

        /// <summary>
        /// Only wraps the copying constructor, so a null source throws the same way.
        /// </summary>
        public static explicit operator LivingSituationLocationInfo(LivingSituationLocation livingSituationLocation)
        {
            return new LivingSituationLocationInfo(livingSituationLocation);
        }
    }
}
