namespace Garmelin.Common.Extensions;

public static class EnumExtensions
{
    /// <summary>The enum's display name, made plural when <paramref name="count"/> is not one ("Hours").</summary>
    public static string GetDisplayName(this Enum value, decimal count)
    {
        var name = Garmelin.Models.Extensions.GetDisplayName(value);
        return count == 1 || name.EndsWith("s") ? name : name + "s";
    }
}
