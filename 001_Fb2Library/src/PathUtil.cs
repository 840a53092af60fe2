using System;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Globalization;
using System.IO.Compression;
using System.Linq;
using System.IO;

internal static class PathUtil
{
    /// <summary>
    /// Creates a unique file path by appending a numeric suffix to the name
    /// </summary>
    /// <param name="folder">Folder name to put file in</param>
    /// <param name="name">File name</param>
    /// <param name="ext">File extension</param>
    /// <param name="useFullPath">Returns full path</param>
    /// <param name="maxFileLength">Truncates path length</param>
    public static string GetUniqueFilePath(string folder, string name, string ext, bool useFullPath, int maxFileLength)
    {
        // Reserves room for the extension so the name part gets at most maxFileLength minus
        // ext.Length characters. Zero or less turns truncation off.
        string fileName = maxFileLength > 0 ? Path.Combine(folder, TextSanitizer.Truncate(name, maxFileLength - ext.Length)) + ext : Path.Combine(folder, name) + ext;

        // With useFullPath set, the built path is returned without checking for an existing file
        // or adding a suffix.
        if (useFullPath)
        {
            return Path.GetFullPath(fileName);
        }

        int i = 0;

        // Suffixes start at 1 and count up until no file exists. The first candidate has no
        // suffix.
        while (File.Exists(fileName))
        {
            i++;

            var suffix = i.ToString(CultureInfo.InvariantCulture);

            // The suffix also takes room from the name. For example, with maxFileLength 10, ext
            // ".fb2" and suffix "1", Truncate gets a budget of 10 - 4 - 1 = 5.
            fileName = maxFileLength > 0 ? Path.Combine(folder, TextSanitizer.Truncate(name, maxFileLength - ext.Length - suffix.Length)) + suffix + ext : Path.Combine(folder, name) + suffix + ext;
        }

        return Path.GetFullPath(fileName);
    }

    public static string GetUniqueFilePath(string folder, string name, string ext)
    {
        return GetUniqueFilePath(folder, name, ext, false, 0);
    }

    public static string GetUniqueFilePath(string folder, string name, string ext, bool useFullPath)
    {
        return GetUniqueFilePath(folder, name, ext, useFullPath, 0);
    }

    /// <summary>
    /// Produces the relative path
    /// </summary>
    /// <param name="basePath">Base path to cut from</param>
    /// <param name="fullPath">Full path</param>
    public static string GetRelativePath(string basePath, string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
        {
            return string.Empty;
        }

        if (string.IsNullOrEmpty(basePath))
        {
            return fullPath;
        }

        // Appending the separator makes the cut also drop the separator after the base folder. The
        // result is then "a\b.fb2", not "\a\b.fb2".
        if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            basePath += Path.DirectorySeparatorChar.ToString();
        }

        // The cut goes by length only. A base longer than the full path yields an empty string
        // instead of an out-of-range exception.
        return fullPath.Substring(Math.Min(basePath.Length, fullPath.Length));
    }
}
