/*
 * Reads a stream into a byte array. A MemoryStream gives its whole contents, whatever its
 * position, while any other stream is copied from its current position.
 */
namespace Garmelin.Common.Extensions;

public static class StreamExtensions
{
    public static byte[] ToByteArray(this Stream stream)
    {
        if (stream is MemoryStream memory) return memory.ToArray();
        using var copy = new MemoryStream();
        stream.CopyTo(copy);
        return copy.ToArray();
    }
}
