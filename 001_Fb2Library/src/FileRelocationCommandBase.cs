/*
 * Moves an imported source file into a folder chosen by its import status, then stores the new
 * location on the task's import record. RelocateImportedFile resolves the task URI, maps the
 * status to a folders-manager path, creates that directory if needed and calls MoveLocalFile. A
 * local file is moved directly. A file inside a 7-Zip archive is handled in one of two ways. If
 * the archive holds several entries, the file is extracted to a replica and the replica is moved.
 * If it is the sole entry, the whole archive is moved and the file's name is rebuilt as a layered
 * name. Before the disk move, the file and its file system are closed.
 */
using System;
using System.ComponentModel;
using System.IO;
using Fb2Library.Commands;
using Fb2Library.Import;
using Fb2Library.Services;
using VirtualFileSystem;

internal abstract class FileRelocationCommandBase
    : LibraryCommand
{
    private readonly IFileSystemManager fileSystemManager;
    private readonly IFoldersManager foldersManager;

    [Localizable(false)]
    protected FileRelocationCommandBase( IFileSystemManager fileSystemManager, IFoldersManager foldersManager, string name, Type commandType )
        : base( name, commandType )
    {
        this.fileSystemManager = fileSystemManager;
        this.foldersManager = foldersManager;
    }

    protected IFileName MoveLocalFile( IFileObject file, string targetDirectory )
    {
        // Only a local object of type File takes this branch; directories and other providers fall
        // through to the archive check below.
        if( file.Type == FileType.File && file is VirtualFileSystem.Provider.Local.LocalFile ) {
            VirtualFileSystem.Provider.Local.LocalFile localFile = (VirtualFileSystem.Provider.Local.LocalFile)file;
            FileInfo fileInfo = localFile.getLocalFile();
            IFileName originalName = file.Name;
            // The file object and its file system are released before MoveTo renames the
            // underlying file on disk.
            file.Close();
            fileSystemManager.CloseFileSystem( file.FileSystem );

            string targetPath = Path.Combine( targetDirectory, fileInfo.Name );
            IFileObject targetFile = fileSystemManager.ResolveFile( targetPath );
            try {
                // The comparison ignores case, so a file already sitting in the target folder is
                // not moved and keeps its original name.
                if( string.Compare( targetPath, fileInfo.FullName, StringComparison.InvariantCultureIgnoreCase ) != 0 ) {
                    fileInfo.MoveTo( targetPath );
                    return targetFile.Name;
                }

                return originalName;
            } finally {
                targetFile.Close();
            }
        }

        if( file is VirtualFileSystem.SevenZip.SevenZipFileObject ) {
            IFileObject parentLayer = file.FileSystem.ParentLayer;
            if( parentLayer.Type == FileType.File ) {
                return MoveArchivedFile( file, parentLayer, targetDirectory );
            }
        }

        // Reached for any other provider, or for an archived file whose containing archive is not
        // itself a file.
        throw new FileSystemException( StringTable.ejy( 2004205136 ) );
    }

    private IFileName MoveLayeredFile( FileInfo archiveInfo, IFileObject file, IFileObject root, string targetDirectory )
    {
        IFileName rootName = root.Name;
        IFileName originalName = file.Name;
        file.Close();
        fileSystemManager.CloseFileSystem( file.FileSystem );


        string targetPath = Path.Combine( targetDirectory, archiveInfo.Name );
        IFileObject targetFile = fileSystemManager.ResolveFile( targetPath );
        try {
            // The rebuilt name keeps the entry's path inside the archive but points its outer
            // layer at the archive's location in the target folder.
            IFileName layeredName = new VirtualFileSystem.Provider.LayeredFileName( rootName.Scheme, targetFile.Name, originalName.Path, FileType.File );
            // Equal URIs mean the archive is already in the target folder, so nothing moves and
            // the original name is returned.
            if( string.Compare( originalName.URI, layeredName.URI, StringComparison.InvariantCultureIgnoreCase ) != 0 ) {
                archiveInfo.MoveTo( targetPath );
                return layeredName;
            }

            return originalName;
        } finally {
            targetFile.Close();
        }
    }

    private IFileName MoveArchivedFile( IFileObject file, IFileObject archive, string targetDirectory )
    {
        IFileObject root = file.FileSystem.Root;

        // With more than one entry the archive cannot move as a whole, so only this entry is
        // replicated to a local file and that copy is moved; the archive stays where it is.
        if( root.Children.Length > 1 ) {
            // Replication reads through the archive's file system, so it must happen before that
            // file system is closed.
            FileInfo replica = file.FileSystem.ReplicateFile( file, VirtualFileSystem.Selectors.SelectSelf );
            string targetPath = Path.Combine( targetDirectory, file.Name.BaseName );
            file.Close();
            fileSystemManager.CloseFileSystem( file.FileSystem );

            IFileObject targetFile = fileSystemManager.ResolveFile( targetPath );
            try {
                replica.MoveTo( targetPath );
                return targetFile.Name;
            } finally {
                targetFile.Close();
            }
        } else {
            // A sole entry lets the whole archive move with it. A local archive is moved as is,
            // while an archive nested inside another 7-Zip archive is first replicated to a local
            // file.
            if( root.Children.Length == 1 ) {
                if( archive is VirtualFileSystem.Provider.Local.LocalFile ) {
                    VirtualFileSystem.Provider.Local.LocalFile localArchive = (VirtualFileSystem.Provider.Local.LocalFile)archive;
                    FileInfo archiveInfo = localArchive.getLocalFile();
                    return MoveLayeredFile( archiveInfo, file, root, targetDirectory );
                }


                if( archive is VirtualFileSystem.SevenZip.SevenZipFileObject ) {
                    FileInfo archiveInfo = archive.FileSystem.ReplicateFile( archive, VirtualFileSystem.Selectors.SelectSelf );
                    return MoveLayeredFile( archiveInfo, file, root, targetDirectory );
                }
            }

            // Also reached when the archive root has no children, or when the archive is neither
            // local nor 7-Zip.
            throw new FileSystemException( StringTable.ejy( 2004205136 ) );
        }
    }

    protected void RelocateImportedFile( ImportTask task )
    {
        IFileObject file = null;

        // An IOException from resolving, creating the folder or moving is caught at the end,
        // leaving the record's URI unchanged; other exceptions propagate.
        try {
            IFileObject resolvedFile = fileSystemManager.ResolveFile( task.NameURI );
        
            file = resolvedFile;

            if( file.Exists ) {
                string targetPath = string.Empty;

                ImportStatus status = task.Status;
                // Statuses without a case here leave targetPath empty, exactly like
                // NeedDescription and FilteredOut, so the file stays in place.
                switch( status ) {
                case ImportStatus.Added:
                case ImportStatus.Updated:
                    targetPath = foldersManager.SourcesPath;
                    break;
                case ImportStatus.Duplicate:
                case ImportStatus.DuplicateIDsDiffer:
                case ImportStatus.DuplicateNewer:
                case ImportStatus.DuplicateTitleDiffer:

                    targetPath = foldersManager.DupesPath;
                    break;
                case ImportStatus.DuplicateOlder:
                    targetPath = foldersManager.OldPath;
                    break;
                case ImportStatus.ParsingError:
                case ImportStatus.ArchiveError:
                case ImportStatus.DatabaseError:
                    // for Parsing Error, Archive Error and Database Error *move* the file from the source to the BAD folder
                    targetPath = foldersManager.BadPath;
                    break;
                case ImportStatus.NeedDescription:
                case ImportStatus.FilteredOut:
                    // do nothing by default
                    break;
                }

                if( !string.IsNullOrEmpty( targetPath ) ) {
                    if( !Directory.Exists( targetPath ) ) {
                        Directory.CreateDirectory( targetPath );
                    }

                    // task.Entry must be an ImportRecord here, otherwise the cast throws
                    // InvalidCastException, which the IOException handler does not catch.
                    ImportRecord record = (ImportRecord)task.Entry;
                    IFileName movedName = MoveLocalFile( file, targetPath );
                    // Once the move succeeds, the record carries the file's new URI in
                    // OverrideURI.
                    record.OverrideURI = movedName.URI;
                }
            }
        } catch( IOException ) {
        }
    }
}
