using System;
using System.Text;
namespace VirtualFileSystem.Provider
{
    /// <summary> The name of a file inside a file that holds a file system (an archive):
    /// "scheme:outer-uri!/path".
    /// </summary>
    public class LayeredFileName : AbstractFileName
    {
        private readonly IFileName outerName;

        public LayeredFileName(String scheme, IFileName outerName, String path, FileType type)
            : base(scheme, path, type)
        {
            this.outerName = outerName;
        }

        /// <summary> The name of the file that holds this one.</summary>
        public IFileName OuterName
        {
            get
            {
                return outerName;
            }
        }

        public override IFileName CreateName(String path, FileType type)
        {
            return new LayeredFileName(Scheme, outerName, path, type);
        }

        protected override void AppendRootUri(StringBuilder buffer)
        {
            buffer.Append(Scheme);
            buffer.Append(':');
            buffer.Append(outerName.URI);
            buffer.Append('!');
        }

        /// <summary> Splits a layered URI at its last '!' (the one in an outer name is encoded) and
        /// lets resolveOuter parse the outer part.
        /// </summary>
        internal static LayeredFileName Parse(String uri, Func<String, IFileName> resolveOuter)
        {
            String scheme = UriUtils.ExtractScheme(uri);
            if (scheme == null)
            {
                throw new FileSystemException(String.Format("Invalid absolute URI \"{0}\".", uri));
            }
            String rest = uri.Substring(scheme.Length + 1);
            int pos = rest.LastIndexOf('!');
            String outer = pos < 0 ? rest : rest.Substring(0, pos);
            String path = pos < 0 ? FileName_Fields.ROOT_PATH : UriUtils.ResolvePath(FileName_Fields.ROOT_PATH, rest.Substring(pos + 1));
            return new LayeredFileName(scheme, resolveOuter(outer), path, FileType.File);
        }
    }
}
