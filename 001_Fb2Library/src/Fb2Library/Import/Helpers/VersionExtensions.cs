using System.Globalization;

namespace Fb2Library.Import.Helpers
{
    /// <summary>
    /// How the import shows a document version: invariant, with at least one decimal.
    /// </summary>
    internal static class VersionExtensions
    {
        public static string ToVersionString(this float version)
        {
            return version.ToString("0.0###", CultureInfo.InvariantCulture);
        }
    }
}
