using System;
using VirtualFileSystem.Provider;
namespace VirtualFileSystem.SevenZip
{
    /// <summary> Opens archives as file systems layered over the archive file; one provider serves
    /// every archive scheme, and the format is read off the archive itself.
    /// </summary>
    public class SevenZipFileProvider : AbstractFileProvider
    {
        private readonly SevenZipLibrary library;

        public SevenZipFileProvider(SevenZipLibrary library)
        {
            this.library = library;
        }

        public override IFileName parseUri(String uri)
        {
            return LayeredFileName.Parse(uri, getContext().ResolveURI);
        }

        /// <summary> Resolves the archive named in the URI, opens it and resolves the path inside it.</summary>
        public override IFileObject findFile(String uri)
        {
            LayeredFileName name = (LayeredFileName) parseUri(uri);
            IFileObject file = getContext().ResolveFile(name.OuterName.URI);
            return getFileSystem(name.Scheme, file).ResolveFile(name);
        }

        public override IFileObject createFileSystem(String scheme, IFileObject file)
        {
            return getFileSystem(scheme, file).Root;
        }

        private AbstractFileSystem getFileSystem(String scheme, IFileObject file)
        {
            LayeredFileName rootName = new LayeredFileName(scheme, file.Name, FileName_Fields.ROOT_PATH, FileType.Folder);
            return getFileSystem(rootName, delegate { return new SevenZipFileSystem(rootName, file, library); });
        }
    }
}
