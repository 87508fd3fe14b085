/*
 * Declares a three-member block kind and a two-member compression direction.
 */
namespace Unity.IO.Compression
{
    internal enum BlockType
    {
        Uncompressed = 0,
        Static = 1,
        Dynamic = 2
    }

    public enum CompressionMode
    {
        Decompress,
        Compress
    }
}
