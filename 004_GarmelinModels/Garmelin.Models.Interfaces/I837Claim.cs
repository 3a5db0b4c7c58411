namespace Garmelin.Models.Interfaces;

/// <summary>A claim that goes out in an 837 file.</summary>
public interface I837Claim { }
