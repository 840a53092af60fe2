namespace Fb2Library.DatabaseTools.Models
{
    /// <summary>
    /// Type of archiver to use
    /// </summary>
    enum ArchiverType
    {
        /// <summary>
        /// Do not change current archiver
        /// </summary>
        DoNotChange,

        /// <summary>
        /// Use PKZip-compatible archiver
        /// </summary>
        UseZip,

        /// <summary>
        /// Use 7zip archiver
        /// </summary>
        UseSevenZip
    }
}
