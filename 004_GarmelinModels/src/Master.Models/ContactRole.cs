/*
 * A BaseEntity naming one contact role, with an active flag.
 */
namespace Garmelin.Models;

public class ContactRole : BaseEntity
{
    public string Name { get; set; }
    public bool Active { get; set; }
}
