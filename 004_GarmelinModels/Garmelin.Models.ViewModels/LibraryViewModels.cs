namespace Garmelin.Models.ViewModels;

// View models the library components (jobs L1–L30) use and the first commit does not hold.

/// <summary>A server check's answer (MemberDemoDialog's duplicate-email check).</summary>
public class ServiceResult<T>
{
    public bool Successful { get; set; }
    public string Message { get; set; }
}
