namespace Garmelin.Common;

/// <summary>Marks the zero-based, inclusive character positions a property takes in a fixed-width line.</summary>
[AttributeUsage(AttributeTargets.Property)]
public class FixedWidthAttribute : Attribute
{
    public FixedWidthAttribute(int start, int end)
    {
        Start = start;
        End = end;
    }

    public int Start { get; }
    public int End { get; }
}

/// <summary>A record read from a fixed-width line through its <see cref="FixedWidthAttribute"/> properties.</summary>
public interface IFixedWidthParsable
{
    bool IsValid();
}
