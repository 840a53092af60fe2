/*
 * Implements the shared behaviour of a file on top of a few provider hooks, caching the file's
 * type and child names until a refresh or close. Members that depend on the type go through Type,
 * which attaches on first use by asking the provider, and detach drops both caches. Operations
 * that create, delete or rename a file detach it and refresh its parent, so the parent's cached
 * listing is read again. Children, parents and resolved paths are obtained through the owning file
 * system's ResolveFile, which can hand back its cached object for a name. Searches walk the tree
 * recursively with a selector, and copy, delete and move are built on that walk.
 */
using System;
using System.Collections;
using System.IO;
using VirtualFileSystem.Operations;
namespace VirtualFileSystem.Provider
{
    /// <summary> Common code for file objects. A provider supplies the doXxx methods; the type and
    /// the children are read once and held until the file is refreshed or closed.
    /// </summary>
    public abstract class AbstractFileObject : IFileObject
    {
        /// <summary>
        /// Fixed at construction; parent, child and resolved names are all derived from it.
        /// </summary>
        private readonly IFileName name;
        private readonly AbstractFileSystem fs;
        /// <summary>
        /// Created on the first read of Content and then reused, so its open-stream count covers
        /// every stream opened through Content for this object.
        /// </summary>
        private DefaultFileContent content;
        /// <summary>
        /// While true, type holds the provider's answer; detach resets it together with the cached
        /// children.
        /// </summary>
        private bool attached;
        private FileType type;
        /// <summary>
        /// Decoded base names from doListChildren, or null until first listed and again after a
        /// detach.
        /// </summary>
        private String[] children;

        protected AbstractFileObject(IFileName name, AbstractFileSystem fs)
        {
            this.name = name;
            this.fs = fs;
        }

        #region What a provider supplies

        /// <summary> Reads the type of the file; Imaginary when it does not exist.</summary>
        protected abstract FileType doGetType();

        /// <summary> Lists the base names of the children, decoded.</summary>
        protected abstract String[] doListChildren();

        protected abstract long doGetContentSize();

        protected abstract Stream doGetInputStream();

        /// <summary> The last-modified time as DateTime ticks, local time.</summary>
        protected abstract long doGetLastModifiedTime();

        /// <summary>
        /// Defaults for a read-only provider: each writing hook throws until a provider overrides
        /// it.
        /// </summary>
        protected virtual Stream doGetOutputStream()
        {
            throw new FileSystemException(String.Format("Could not write to \"{0}\" because it is read-only.", name));
        }

        protected virtual void doDelete()
        {
            throw new FileSystemException(String.Format("Could not delete \"{0}\" because it is read-only.", name));
        }

        protected virtual void doCreateFolder()
        {
            throw new FileSystemException(String.Format("Could not create folder \"{0}\" because its file system is read-only.", name));
        }

        protected virtual void doRename(IFileObject newfile)
        {
            throw new FileSystemException(String.Format("Could not rename \"{0}\" because its file system is read-only.", name));
        }

        /// <summary>
        /// Hidden and writeable default to false for providers that do not override them.
        /// </summary>
        protected virtual bool doIsHidden()
        {
            return false;
        }

        protected virtual bool doIsWriteable()
        {
            return false;
        }

        #endregion

        protected internal VfsComponentContext getContext()
        {
            return fs.getContext();
        }

        private void attach()
        {
            // Only the first call after construction or a detach asks the provider; a null answer
            // is stored as Imaginary, so type is never null while attached.
            if (!attached)
            {
                type = doGetType() ?? FileType.Imaginary;
                attached = true;
            }
        }

        private void detach()
        {
            // Cleared together so the next Type or Children read goes back to the provider.
            attached = false;
            type = null;
            children = null;
        }

        /// <summary> Called when this file came or went: the parent lists its children again.</summary>
        private void childrenChanged()
        {
            // Detaching first makes this file's own type be read again; refreshing the parent
            // drops its child list so a new or removed name shows up in its next listing. At a
            // root the parent name is null and only this file is detached.
            detach();
            IFileName parentName = name.Parent;
            if (parentName != null)
            {
                fs.ResolveFile(parentName).Refresh();
            }
        }

        public IFileName Name
        {
            get
            {
                return name;
            }
        }

        public IFileSystem FileSystem
        {
            get
            {
                return fs;
            }
        }

        public FileType Type
        {
            get
            {
                // Attaching on demand means the first read of Type, and so of Exists, Hidden and
                // Readable, reaches the provider.
                attach();
                return type;
            }
        }

        public bool Exists
        {
            get
            {
                return Type != FileType.Imaginary;
            }
        }

        public bool Attached
        {
            get
            {
                return attached;
            }
        }

        public Uri URL
        {
            get
            {
                return new Uri(name.URI);
            }
        }

        public bool Hidden
        {
            get
            {
                // Exists is checked first, so the provider is not asked about a file that does not
                // exist.
                return Exists && doIsHidden();
            }
        }

        public bool Readable
        {
            get
            {
                return Exists;
            }
        }

        public bool Writeable
        {
            get
            {
                return doIsWriteable();
            }
        }

        /// <summary> No provider here offers extra operations.</summary>
        public FileOperations FileOperations
        {
            get
            {
                return null;
            }
        }

        /// <summary> The parent folder; the root of a layered file system answers the folder that
        /// holds its archive.
        /// </summary>
        public IFileObject Parent
        {
            get
            {
                // At the root of a file system the name has no parent; for a layered file system
                // the answer is the parent of the file that holds it, otherwise null.
                IFileName parentName = name.Parent;
                if (parentName == null)
                {
                    return fs.ParentLayer == null ? null : fs.ParentLayer.Parent;
                }
                return fs.ResolveFile(parentName);
            }
        }

        public IFileObject[] Children
        {
            get
            {
                // The folder check goes through Type, so it also attaches the file.
                if (!Type.HasChildren)
                {
                    throw new FileSystemException(String.Format("Could not list the contents of \"{0}\" because it is not a folder.", name));
                }
                // The base names are listed once and kept, but the objects are resolved again on
                // each read, so the files cache decides which instance comes back.
                if (children == null)
                {
                    children = doListChildren();
                }
                IFileObject[] files = new IFileObject[children.Length];
                for (int i = 0; i < children.Length; i++)
                {
                    files[i] = fs.ResolveFile(childName(children[i]));
                }
                return files;
            }
        }

        private IFileName childName(String baseName)
        {
            // At the root the root path is left out, so the child path is just the separator and
            // the name: with '/' as separator, base name 'x' gives '/x' under the root and '/a/x'
            // under '/a'.
            String path = name.Path == FileName_Fields.ROOT_PATH ? String.Empty : name.Path;
            // The base name is encoded because listings arrive decoded; the name is typed File
            // whatever the child is, and the real type comes from the provider once the child
            // attaches.
            return ((AbstractFileName) name).CreateName(path + FileName_Fields.SEPARATOR + UriUtils.Encode(baseName), FileType.File);
        }

        public IFileContent Content
        {
            get
            {
                if (content == null)
                {
                    content = new DefaultFileContent(this);
                }
                return content;
            }
        }

        public bool ContentOpen
        {
            get
            {
                // False before Content is first read, since no stream can have been opened through
                // it yet.
                return content != null && content.IsOpen;
            }
        }

        internal long getContentSize()
        {
            return doGetContentSize();
        }

        internal long getLastModifiedTime()
        {
            return doGetLastModifiedTime();
        }

        internal Stream getInputStream()
        {
            // A type without content throws before the provider is asked for a stream.
            if (!Type.HasContent)
            {
                throw new FileSystemException(String.Format("Could not read from \"{0}\" because it is not a file.", name));
            }
            return doGetInputStream();
        }

        /// <summary> Creates the parent folder when needed; the file exists once the stream is open.</summary>
        internal Stream getOutputStream()
        {
            // A file that does not exist yet is allowed: its parent folders are made first,
            // recursively, so writing '/a/b/c' where nothing exists creates '/a' and '/a/b'.
            if (Type == FileType.Imaginary)
            {
                IFileObject parent = Parent;
                if (parent != null)
                {
                    parent.CreateFolder();
                }
            }
            else if (!Type.HasContent)
            {
                throw new FileSystemException(String.Format("Could not write to \"{0}\" because it is not a file.", name));
            }
            Stream stream = doGetOutputStream();
            // The caches are dropped after the provider opens the stream, so the new file's type
            // and the parent's listing are read afresh.
            childrenChanged();
            return stream;
        }

        /// <summary> True for a file of the same file system; only such a file can be renamed to.</summary>
        public virtual bool CanRenameTo(IFileObject newfile)
        {
            // Equal root names mean the same file system, where the provider can rename in place;
            // any other target goes through copy and delete in MoveTo.
            return newfile is AbstractFileObject && newfile.FileSystem.RootName.Equals(fs.RootName);
        }

        public void Close()
        {
            // Only the cached type and children are dropped; streams already opened through
            // Content are left alone.
            detach();
        }

        public void Refresh()
        {
            detach();
        }

        public void CopyFrom(IFileObject srcFile, IFileSelector selector)
        {
            if (!srcFile.Exists)
            {
                throw new FileSystemException(String.Format("Could not copy \"{0}\" because it does not exist.", srcFile.Name));
            }
            // Walked with depthwise false, so parents come before their children and a folder is
            // created before anything is written inside it.
            ArrayList files = new ArrayList();
            srcFile.FindFiles(selector, false, files);
            String basePath = srcFile.Name.Path;
            foreach (IFileObject file in files)
            {
                // Each found path is made relative to the source: with source '/s' and file
                // '/s/d/f', the substring is '/d/f' and trimming gives 'd/f'; the source itself
                // gives an empty string and maps to this object.
                String relPath = file.Name.Path.Substring(basePath.Length).TrimStart(FileName_Fields.SEPARATOR_CHAR);
                // DescendentOrSelf makes the resolve throw if a relative path would lead outside
                // this destination.
                IFileObject destFile = relPath.Length == 0 ? this : ResolveFile(relPath, NameScope.DescendentOrSelf);
                // A destination of another kind, such as a folder where a file is copied, is
                // removed with everything below it first.
                if (destFile.Exists && destFile.Type != file.Type)
                {
                    destFile.Delete(Selectors.SelectAll);
                }
                if (file.Type.HasContent)
                {
                    // Both streams are disposed even if the copy throws; the output stream goes
                    // through Content, so the destination and its missing parents get created and
                    // its parent is relisted.
                    using (Stream input = file.Content.InputStream)
                    using (Stream output = destFile.Content.getOutputStream())
                    {
                        input.CopyTo(output);
                    }
                }
                else if (file.Type.HasChildren)
                {
                    // Folders are only created, so an empty source folder still appears at the
                    // destination.
                    destFile.CreateFolder();
                }
            }
        }

        public void CreateFile()
        {
            // An existing file is left as it is; otherwise opening and closing an output stream
            // creates it with its parent folders, and an existing folder makes getOutputStream
            // throw.
            if (Type == FileType.File)
            {
                return;
            }
            Content.getOutputStream().Close();
        }

        public void CreateFolder()
        {
            // Already a folder, so the call returns without error when repeated.
            if (Type.HasChildren)
            {
                return;
            }
            if (Type != FileType.Imaginary)
            {
                throw new FileSystemException(String.Format("Could not create folder \"{0}\" because a file of that name exists.", name));
            }
            // Parents are created first by recursion, which stops at a folder that exists or at a
            // root whose Parent is null.
            IFileObject parent = Parent;
            if (parent != null)
            {
                parent.CreateFolder();
            }
            doCreateFolder();
            childrenChanged();
        }

        public bool Delete()
        {
            // True only when this file itself was deleted; a folder that still holds files is
            // skipped and gives false.
            return Delete(Selectors.SelectSelf) > 0;
        }

        /// <summary> Deletes the selected files, the deepest first; folders that still hold files are skipped.</summary>
        public int Delete(IFileSelector selector)
        {
            // Null only when this file does not exist, which counts as nothing deleted. The list
            // is depthwise, children before parents, so a folder's selected contents are gone by
            // the time the folder is reached.
            IFileObject[] files = FindFiles(selector);
            if (files == null)
            {
                return 0;
            }
            int count = 0;
            foreach (IFileObject file in files)
            {
                // Each deletion relists the parent, so Children here sees what earlier iterations
                // removed; a folder that still holds unselected files is skipped and not counted.
                if (file.Type.HasChildren && file.Children.Length != 0)
                {
                    continue;
                }
                // The provider hook and cache update live on AbstractFileObject, so the found
                // object is turned into one first.
                AbstractFileObject target = FileObjectUtils.getAbstractFileObject(file);
                target.doDelete();
                target.childrenChanged();
                count++;
            }
            return count;
        }

        public void FindFiles(IFileSelector selector, bool depthwise, IList selected)
        {
            // A start file that does not exist adds nothing to selected.
            if (Exists)
            {
                FileSelectInfo info = new FileSelectInfo();
                info.File = this;
                info.Depth = 0;
                traverse(info, selector, depthwise, selected);
            }
        }

        public IFileObject[] FindFiles(IFileSelector selector)
        {
            if (!Exists)
            {
                return null;
            }
            ArrayList list = new ArrayList();
            FindFiles(selector, true, list);
            return (IFileObject[]) list.ToArray(typeof(IFileObject));
        }

        /// <summary>
        /// Visits the children of a file the selector lets it descend into, then the file itself;
        /// depthwise puts children before their parent, otherwise the parent goes first.
        /// </summary>
        private static void traverse(FileSelectInfo fileInfo, IFileSelector selector, bool depthwise, IList selected)
        {
            IFileObject file = fileInfo.File;
            // Position before any descendant is added; inserting here puts a parent ahead of its
            // descendants when depthwise is false.
            int index = selected.Count;
            // The selector is asked only about folders, and decides for each folder whether to
            // descend.
            if (file.Type.HasChildren && selector.TraverseDescendents(fileInfo))
            {
                // One info object is shared across the whole walk, so depth and file are restored
                // after the children to give the selector this file's own values; the start file
                // is at depth 0, its children at 1 and grandchildren at 2.
                int depth = fileInfo.Depth;
                fileInfo.Depth = depth + 1;
                foreach (IFileObject child in file.Children)
                {
                    fileInfo.File = child;
                    traverse(fileInfo, selector, depthwise, selected);
                }
                fileInfo.File = file;
                fileInfo.Depth = depth;
            }
            if (selector.IncludeFile(fileInfo))
            {
                if (depthwise)
                {
                    selected.Add(file);
                }
                else
                {
                    selected.Insert(index, file);
                }
            }
        }

        public IFileObject GetChild(String name)
        {
            // Goes through Children, so a file that is not a folder throws; base names are
            // compared exactly, case included, and null comes back when none matches.
            foreach (IFileObject child in Children)
            {
                if (child.Name.BaseName == name)
                {
                    return child;
                }
            }
            return null;
        }

        /// <summary> Renames within the file system, or copies and deletes; an existing destFile is replaced.</summary>
        public void MoveTo(IFileObject destFile)
        {
            if (CanRenameTo(destFile))
            {
                // An existing destination is removed first unless it carries this very name;
                // afterwards both files are detached and both parents relisted, since one name
                // went away and one appeared.
                if (destFile.Exists && !destFile.Name.Equals(name))
                {
                    destFile.Delete(Selectors.SelectAll);
                }
                doRename(destFile);
                childrenChanged();
                FileObjectUtils.getAbstractFileObject(destFile).childrenChanged();
            }
            else
            {
                // Across file systems the whole tree is copied first and the source tree deleted
                // afterwards.
                destFile.CopyFrom(this, Selectors.SelectAll);
                Delete(Selectors.SelectAll);
            }
        }

        public IFileObject ResolveFile(String path)
        {
            // The path is resolved against this file's path, not the root, and no scope check is
            // made.
            return fs.ResolveFile(((AbstractFileName) name).CreateName(UriUtils.ResolvePath(name.Path, path), FileType.File));
        }

        /// <summary> Resolves path against this file and checks that the result lies where scope says.</summary>
        public IFileObject ResolveFile(String path, NameScope scope)
        {
            String resolved = UriUtils.ResolvePath(name.Path, path);
            // With '/' as separator the prefix for '/a' is '/a/', so '/ab' is not taken as a
            // descendent of '/a'; at the root the root path itself is the prefix.
            String prefix = name.Path == FileName_Fields.ROOT_PATH ? name.Path : name.Path + FileName_Fields.SEPARATOR;
            bool self = resolved == name.Path;
            bool descendent = !self && resolved.StartsWith(prefix, StringComparison.Ordinal);
            bool valid;
            switch (scope)
            {
                case NameScope.Child:
                    // A child also needs no further separator after the prefix: from '/a', '/a/b'
                    // is a child but '/a/b/c' is only a descendent.
                    valid = descendent && resolved.IndexOf(FileName_Fields.SEPARATOR_CHAR, prefix.Length) < 0;
                    break;
                case NameScope.Descendent:
                    valid = descendent;
                    break;
                case NameScope.DescendentOrSelf:
                    valid = self || descendent;
                    break;
                default:
                    // Other scopes accept any resolved path.
                    valid = true;
                    break;
            }
            if (!valid)
            {
                throw new FileSystemException(String.Format("Invalid descendent file name \"{0}\".", path));
            }
            return fs.ResolveFile(((AbstractFileName) name).CreateName(resolved, FileType.File));
        }

        public override String ToString()
        {
            return name.URI;
        }
    }
}
