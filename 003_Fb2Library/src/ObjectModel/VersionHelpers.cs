using System;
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
        /// Reads a version written with a point or a comma; null when it is no number.
        /// </summary>
        public static float? StandardizeVersion(string value)
        {
            float version;
            if (value != null && float.TryParse(value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out version))
                return version;
            return null;
        }
    }
}
