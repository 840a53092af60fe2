/*
 * Implements IFileName over a scheme, an encoded absolute path and a file type, leaving subclasses
 * to supply the root URI and to create names for other paths. The URI is the root URI followed by
 * the path and is cached, as is the decoded base name. Equals, GetHashCode, CompareTo and ToString
 * all rest on that URI, and Parent builds new names through CreateName.
 */
using System;
using System.Text;
namespace VirtualFileSystem.Provider
{
    /// <summary> A file name made of a scheme, a root URI and an absolute path; names compare by URI.
    /// </summary>
    public abstract class AbstractFileName : IFileName
    {
        private readonly String scheme;
        private readonly String absPath;
        private readonly FileType type;
        /// <summary>
        /// Filled on first use and never reset, which relies on absPath and AppendRootUri giving
        /// the same result each time.
        /// </summary>
        private String uri;
        private String baseName;

        /// <summary>
        /// absPath is the encoded absolute path; an empty or null path stands for the root.
        /// </summary>
        protected AbstractFileName(String scheme, String absPath, FileType type)
        {
            this.scheme = scheme;
            // Null and empty both become ROOT_PATH, so Depth and Parent, which test for ROOT_PATH,
            // recognise the root however it was given.
            this.absPath = String.IsNullOrEmpty(absPath) ? FileName_Fields.ROOT_PATH : absPath;
            this.type = type;
        }

        /// <summary> Creates a name of the same kind, in the same file system, for another path.</summary>
        public abstract IFileName CreateName(String absPath, FileType type);

        /// <summary> Appends the URI of the root, without the trailing separator.</summary>
        protected abstract void AppendRootUri(StringBuilder buffer);

        public String Scheme
        {
            get
            {
                return scheme;
            }
        }

        public String Path
        {
            get
            {
                return absPath;
            }
        }

        public String PathDecoded
        {
            get
            {
                return UriUtils.Decode(absPath);
            }
        }

        public FileType Type
        {
            get
            {
                return type;
            }
        }

        public String BaseName
        {
            get
            {
                if (baseName == null)
                {
                    String path = PathDecoded;
                    // LastIndexOf returns -1 when there is no separator, so the whole decoded path
                    // becomes the base name; working on the decoded path brings encoded characters
                    // out plain.
                    baseName = path.Substring(path.LastIndexOf(FileName_Fields.SEPARATOR_CHAR) + 1);
                }
                return baseName;
            }
        }

        public String Extension
        {
            get
            {
                String name = BaseName;
                int pos = name.LastIndexOf('.');
                // Taken from the last dot: "book.fb2.zip" gives ".zip", "README" gives an empty
                // string, and ".hidden" gives the whole name.
                return pos < 0 ? String.Empty : name.Substring(pos);
            }
        }

        public int Depth
        {
            get
            {
                if (absPath == FileName_Fields.ROOT_PATH)
                {
                    return 0;
                }
                int depth = 0;
                // Outside the root, depth is the count of separator characters, so a path starting
                // with a separator and holding three of them has depth 3.
                foreach (char c in absPath)
                {
                    if (c == FileName_Fields.SEPARATOR_CHAR)
                    {
                        depth++;
                    }
                }
                return depth;
            }
        }

        public String URI
        {
            get
            {
                if (uri == null)
                {
                    StringBuilder buffer = new StringBuilder();
                    AppendRootUri(buffer);
                    buffer.Append(absPath);
                    uri = buffer.ToString();
                }
                return uri;
            }
        }

        public String RootURI
        {
            get
            {
                StringBuilder buffer = new StringBuilder();
                AppendRootUri(buffer);
                buffer.Append(FileName_Fields.SEPARATOR_CHAR);
                return buffer.ToString();
            }
        }

        public IFileName Parent
        {
            get
            {
                if (absPath == FileName_Fields.ROOT_PATH)
                {
                    return null;
                }
                int pos = absPath.LastIndexOf(FileName_Fields.SEPARATOR_CHAR);
                // A separator at position 0 means the parent is the root; the parent is always
                // typed as a folder.
                return CreateName(pos == 0 ? FileName_Fields.ROOT_PATH : absPath.Substring(0, pos), FileType.Folder);
            }
        }

        public int CompareTo(Object obj)
        {
            // Ordinal comparison of URIs; a null argument throws NullReferenceException, and an
            // object that is not an IFileName throws InvalidCastException.
            return String.CompareOrdinal(URI, ((IFileName) obj).URI);
        }

        public override bool Equals(Object obj)
        {
            IFileName other = obj as IFileName;
            // Any IFileName with the same URI counts as equal here, and the hash uses that URI to
            // stay consistent.
            return other != null && URI == other.URI;
        }

        public override int GetHashCode()
        {
            return URI.GetHashCode();
        }

        public override String ToString()
        {
            return URI;
        }
    }
}
