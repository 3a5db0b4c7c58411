/*
 * Facility is the stored entity for an encounter's location, and Name and LivingSituationLocation
 * are required. FacilityInfo is a lighter Id and Name copy of it, made either through its
 * constructor or an explicit cast.
 */
using Garmelin.Master.Models;
using System.ComponentModel.DataAnnotations;

namespace Garmelin.Models
{
    /// <summary>
    /// Used to indicate the facility of an encounter
    /// </summary>
    public class Facility : BaseEntity
    {
        [Required]
        public string Name { get; set; }
        
        public SimpleAddress? Address { get; set; }
        [Required]
        [Display(Name = "Living Situation")]
        public LivingSituationLocationInfo LivingSituationLocation{ get; set; }
        public bool Active { get; set; } = false;

    }
    public class FacilityInfo
    {
        public FacilityInfo()
        {
            
        }
        public FacilityInfo(Facility facility)
        {
            Id = facility.Id;
            Name = facility.Name;
        }
        public string Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// The cast calls the copying constructor, so only Id and Name carry over.
        /// </summary>
        public static explicit operator FacilityInfo(Facility facility)
        {
            return new FacilityInfo(facility);
        }
    }
}
