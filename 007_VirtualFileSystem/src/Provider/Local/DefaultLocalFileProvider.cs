/*
 * Turns local paths and "file:" URIs into local file names split into a root and a path, and keeps
 * one local file system per root. findFile parses the URI, builds the root name as a folder, gets
 * the file system kept for that root's URI or creates it on first use, then resolves the file in
 * it.
 */
using System;
namespace VirtualFileSystem.Provider.Local
{
    /// <summary> The provider of local files; it takes local paths as well as "file:" URIs.
    /// </summary>
    public class DefaultLocalFileProvider : AbstractFileProvider
    {
        /// <summary> The scheme of local file names.</summary>
        private const String Scheme = "file";

        internal bool isLocalUri(String uri)
        {
            // Compared without regard to case, so "FILE:" also counts; the scheme has the same
            // length in any case, so parseUri strips it correctly.
            return String.Equals(UriUtils.ExtractScheme(uri), Scheme, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Parses "file:" URIs ("file:///home/a", "file:///C:/a", "file://///server/share/a") and
        /// local paths, relative ones against the current folder.
        /// </summary>
        public override IFileName parseUri(String uri)
        {
            String path;
            String root = String.Empty;
            if (isLocalUri(uri))
            {
                path = uri.Substring(Scheme.Length + 1);
                if (path.StartsWith("//"))
                {
                    path = path.Substring(2);
                }
                if (path.StartsWith("///"))
                {
                    path = path.Substring(1);
                }
            }
            else
            {
                // A plain path is made absolute against the current folder, its backslashes turned
                // into separators and the result encoded, with a leading separator added if it
                // lacks one.
                path = UriUtils.Encode(System.IO.Path.GetFullPath(uri).Replace('\\', FileName_Fields.SEPARATOR_CHAR));
                if (!path.StartsWith(FileName_Fields.SEPARATOR))
                {
                    path = FileName_Fields.SEPARATOR + path;
                }
            }
            if (path.StartsWith("//"))
            {
                // A UNC name keeps its first two segments as root: "//server/share/a" gives root
                // "//server/share" and path "/a"; with fewer segments the whole path becomes the
                // root and the path is the root path.
                int pos = path.IndexOf(FileName_Fields.SEPARATOR_CHAR, 2);
                pos = pos < 0 ? -1 : path.IndexOf(FileName_Fields.SEPARATOR_CHAR, pos + 1);
                root = pos < 0 ? path : path.Substring(0, pos);
                path = pos < 0 ? FileName_Fields.ROOT_PATH : path.Substring(pos);
            }
            else if (path.Length >= 3 && path[2] == ':')
            {
                // A drive letter right after the leading separator becomes the root: "/C:/a" gives
                // root "C:" and path "/a".
                root = path.Substring(1, 2);
                path = path.Substring(3);
            }
            // The root is decoded and the path normalised against the root path; without a UNC
            // share or drive the root stays empty.
            return new LocalFileName(Scheme, UriUtils.Decode(root), UriUtils.ResolvePath(FileName_Fields.ROOT_PATH, path), FileType.File);
        }

        public override IFileObject findFile(String uri)
        {
            LocalFileName name = (LocalFileName) parseUri(uri);
            // The file system is kept under this root name's URI, so every file under one root
            // shares one file system.
            LocalFileName rootName = (LocalFileName) name.CreateName(FileName_Fields.ROOT_PATH, FileType.Folder);
            // The delegate runs only when no file system for this root is kept yet.
            AbstractFileSystem fs = getFileSystem(rootName, delegate { return new LocalFileSystem(rootName); });
            return fs.ResolveFile(name);
        }
    }
}
