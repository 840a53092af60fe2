/*
 * Zip compression method codes; CompressedFile accepts only Stored entries.
 */
namespace Fb2Library.Compression
{
    public enum CompressionMethod
    {
        Stored = 0,
    }
}
