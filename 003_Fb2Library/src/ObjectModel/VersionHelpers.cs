using System.Globalization;

namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// Document versions are numbers such as 1.1; they are stored as invariant text.
    /// </summary>
    public abstract class VersionHelpers : SerializableNode
    {
        public static string ToInvariantString(float value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The version with one decimal place at least, e.g. 1 gives "1.0" and 1.25 gives "1.25".
        /// </summary>
        public static string NormalizeVersionString(float value)
        {
            return value.ToString("0.0###", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A catalogue's version as the library stores it: the shortest invariant text, e.g. 1 gives
        /// "1" and 1.25 gives "1.25".
        /// </summary>
        public static string StandardizeVersion(float value)
        {
            return ToInvariantString(value);
        }
    }
}
