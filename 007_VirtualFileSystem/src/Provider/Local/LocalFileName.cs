using System;
using System.Text;
namespace VirtualFileSystem.Provider.Local
{
    /// <summary> The name of a local file: "file://" + "/" + root + path, where the root is empty on
    /// Unix, a drive ("C:") or a share ("//server/share") on Windows.
    /// </summary>
    public class LocalFileName : AbstractFileName
    {
        private readonly String rootFile;

        public LocalFileName(String scheme, String rootFile, String path, FileType type)
            : base(scheme, path, type)
        {
            this.rootFile = rootFile;
        }

        public String RootFile
        {
            get
            {
                return rootFile;
            }
        }

        /// <summary> The path of the file in the local file system.</summary>
        public String LocalPath
        {
            get
            {
                return rootFile + PathDecoded;
            }
        }

        public override IFileName CreateName(String path, FileType type)
        {
            return new LocalFileName(Scheme, rootFile, path, type);
        }

        protected override void AppendRootUri(StringBuilder buffer)
        {
            buffer.Append(Scheme);
            buffer.Append("://");
            if (rootFile.Length > 0)
            {
                buffer.Append(FileName_Fields.SEPARATOR_CHAR);
                buffer.Append(rootFile);
            }
        }
    }
}
