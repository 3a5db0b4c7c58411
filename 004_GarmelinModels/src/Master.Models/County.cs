/*
 * A county stored as a BaseEntity that adds only a name.
 */
namespace Garmelin.Models;

public class County : BaseEntity
{
    public string Name { get; set; }
}
