using System.IO;

namespace Fb2Library.Compression
{
    /// <summary>
    /// Gives a new stream over one entry's content each time it is asked.
    /// </summary>
    public abstract class StreamProvider
    {
        public abstract Stream GetStream();
    }
}
