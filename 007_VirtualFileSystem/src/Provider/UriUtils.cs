using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
namespace VirtualFileSystem.Provider
{
    /// <summary> Helpers for the paths and URIs of file names.
    /// </summary>
    public static class UriUtils
    {
        private static readonly Regex SchemePattern = new Regex("^([A-Za-z][A-Za-z0-9+.-]+):");

        /// <summary> Returns the scheme of a URI, or null; a drive letter such as "C:" is no scheme.</summary>
        public static String ExtractScheme(String uri)
        {
            Match match = SchemePattern.Match(uri);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary> Escapes the characters that have a meaning in a URI path: '%' and the layer separator '!'.</summary>
        public static String Encode(String path)
        {
            return path.Replace("%", "%25").Replace("!", "%21");
        }

        public static String Decode(String path)
        {
            return path.IndexOf('%') < 0 ? path : Uri.UnescapeDataString(path);
        }

        /// <summary> Resolves path against basePath and normalises the result to an absolute path
        /// with '/' separators, no "." or ".." elements and no trailing separator.
        /// </summary>
        public static String ResolvePath(String basePath, String path)
        {
            path = path.Replace('\\', FileName_Fields.SEPARATOR_CHAR);
            if (!path.StartsWith(FileName_Fields.SEPARATOR))
            {
                path = basePath + FileName_Fields.SEPARATOR + path;
            }
            List<String> elements = new List<String>();
            foreach (String element in path.Split(FileName_Fields.SEPARATOR_CHAR))
            {
                if (element.Length == 0 || element == ".")
                {
                    continue;
                }
                if (element == "..")
                {
                    if (elements.Count == 0)
                    {
                        throw new FileSystemException(String.Format("Invalid relative file name \"{0}\".", path));
                    }
                    elements.RemoveAt(elements.Count - 1);
                    continue;
                }
                elements.Add(element);
            }
            StringBuilder buffer = new StringBuilder();
            foreach (String element in elements)
            {
                buffer.Append(FileName_Fields.SEPARATOR_CHAR).Append(element);
            }
            return buffer.Length == 0 ? FileName_Fields.ROOT_PATH : buffer.ToString();
        }
    }
}
