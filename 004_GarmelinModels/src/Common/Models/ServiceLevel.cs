namespace Garmelin.Models;

/// <summary>
/// Represents a service level item within Garmelin.
/// </summary>
public class ServiceLevel : BaseEntity
{
    /// <summary>
    /// Gets or sets the name of the service level item.
    /// </summary>
    public string Name { get; set; }
}
