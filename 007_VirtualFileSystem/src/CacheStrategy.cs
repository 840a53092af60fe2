namespace VirtualFileSystem
{
    /// <summary> When a cached file object is refreshed from its storage.
    /// </summary>
    public enum CacheStrategy
    {
        /// <summary> Only when Refresh is called.</summary>
        MANUAL,
        /// <summary> Each time the file is resolved.</summary>
        ON_RESOLVE,
        /// <summary> Before each call on the file object.</summary>
        ON_CALL
    }
}
