using System.Text.Json.Serialization;

namespace Garmelin.Models;

/// <summary>
/// Represents a standardized remark item within Garmelin.
/// </summary>
public class StandardizedRemark : BaseEntity
{
    /// <summary>
    /// Kept out of JSON. The value is built from code and description with a leading space, e.g. "
    /// X1 - Text".
    /// </summary>
    [JsonIgnore]
    public string Display
    {
        get => " " + Code + " - " + Description;
    }

    /// <summary>
    /// Gets or sets the procedure code.
    /// </summary>
    public string ProcedureCode { get; set; }

    /// <summary>
    /// Gets or sets the remark code.
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the remark code description. 
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// Gets or sets a value whether the item is active.
    /// </summary>
    public bool Active { get; set; }
}
