/// <summary>
/// Pairs an error code with its description text.
/// </summary>
public class EtrrErrorCode
{
    public string Code { get; set; }
    public string Description { get; set; }
}
