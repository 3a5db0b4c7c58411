/*
 * A named language stored with BaseEntity's shared members.
 */
namespace Garmelin.Models
{
    public class Language:BaseEntity
    {
        public string Name { get; set; }
    }
}
