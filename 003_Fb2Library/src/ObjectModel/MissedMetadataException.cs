using System;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// The document has no description to read the book's metadata from.
    /// </summary>
    [Serializable]
    public class MissedMetadataException : Exception
    {
        public MissedMetadataException()
        {
        }
    }
}
