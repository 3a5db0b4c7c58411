namespace Garmelin.Models;

/// <summary>
/// Represents a standardized remark item within Garmelin.
/// </summary>
public class StandardizedRemarkInfo
{
    /// <summary>
    /// Initializes a new instance of <see cref="StandardizedRemarkInfo"/>.
    /// </summary>
    public StandardizedRemarkInfo()
    {
    }

    /// <summary>
    /// Initializes a new instance of <see cref="StandardizedRemarkInfo"/>.
    /// </summary>
    public StandardizedRemarkInfo(StandardizedRemark remark)
    {
        // A null remark leaves all fields null. Only id, code and description are copied, not
        // procedure code or the active flag.
        if (remark != null)
        {
            Id = remark.Id;
            Code = remark.Code;
            Description = remark.Description;
        }
    }

    /// <summary>
    /// Gets or sets the id of the remark.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Gets or sets the code of the remark.
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// Gets or sets the description of the remark.
    /// </summary>
    public string Description { get; set; }
}
