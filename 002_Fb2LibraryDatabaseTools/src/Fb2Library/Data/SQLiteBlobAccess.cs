namespace Fb2Library.Data
{
    /// <summary>
    /// The blob access modes.
    /// </summary>
    public enum SQLiteBlobAccess
    {
        /// <summary>
        /// A read access mode.
        /// </summary>
        Read,
        /// <summary>
        /// A read/write access mode.
        /// </summary>
        ReadWrite
    }
}
