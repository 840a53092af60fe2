using System.IO;

namespace Fb2Library.Compression
{
    /// <summary>
    /// Each GetStream call returns a new window over the same shared source stream at the same
    /// offset and length.
    /// </summary>
    public sealed class CompressedStreamProvider : StreamProvider
    {
        readonly Stream sourceStream;
        readonly long offset;
        readonly long length;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedStreamProvider"/> class.
        /// </summary>
        /// <param name="sourceStream">The source stream.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        public CompressedStreamProvider(Stream sourceStream, long offset, long length)
        {
            this.sourceStream = sourceStream;
            this.offset = offset;
            this.length = length;
        }

        /// <summary>
        /// Gets the stream.
        /// </summary>
        public override Stream GetStream()
        {
            // Building the window seeks the shared source, so reading a new stream moves the
            // position of any stream still open.
            return new CompressedStream(sourceStream, offset, length);
        }
    }
}
