// A working replacement for Nancy.Extensions.GetAssemblyPath.
using System;

namespace Nancy.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// The file the type's assembly was loaded from.
        /// </summary>
        public static string GetAssemblyPath(this Type type)
        {
            return type.Assembly.Location;
        }
    }
}
