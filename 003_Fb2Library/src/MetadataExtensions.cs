using System.Collections.Generic;

namespace Fb2Library
{
    /// <summary>
    /// Reads MEF metadata, where each attribute value comes as an array (one entry per attribute
    /// that gave it): the first value, or the type's default where none was given.
    /// </summary>
    public static class MetadataExtensions
    {
        public static T FirstValue<T>(T[] values)
        {
            return values != null && values.Length > 0 ? values[0] : default(T);
        }

        public static T GetValue<T>(T[] values)
        {
            return FirstValue(values);
        }

        public static T FirstOrDefault<T>(IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                return item;
            }
            return default(T);
        }
    }
}
