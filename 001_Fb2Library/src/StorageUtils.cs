/// <summary>
/// Settings shared by the book stores.
/// </summary>
internal static class StorageUtils
{
    /// <summary>
    /// The naming pattern a store uses when the library's DatabaseInfo row holds none.
    /// </summary>
    public const string DefaultBookNamingPattern = "[*NL* - ]*BN*[ (*SN* - *SI*)][.*ID*]{ }{T}";
}
