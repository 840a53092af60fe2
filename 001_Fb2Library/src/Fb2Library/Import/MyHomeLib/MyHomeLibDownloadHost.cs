namespace Fb2Library.Import.MyHomeLib
{
    /// <summary>
    /// Where the books of a MyHomeLib collection are downloaded from: a local folder or one of the
    /// online libraries.
    /// </summary>
    internal enum MyHomeLibDownloadHost
    {
        Local,
        Flibusta,
        LibRusEc
    }
}
