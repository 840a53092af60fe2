/*
 * Forwards every IFileObject member straight to a wrapped file object, so a subclass can override
 * just the members it changes and inherit plain delegation for the rest. OnCallRefreshFileObject
 * builds on it, and FileObjectUtils unwraps chains of these through getDecoratedFileObject to
 * reach the innermost object. The wrapper holds no state of its own beyond the wrapped reference.
 */
using System;
using VirtualFileSystem.Operations;
namespace VirtualFileSystem.impl
{
    /// <summary> A file object that decorates another file object.
    /// </summary>
    public class DecoratedFileObject:IFileObject
    {
        /// <summary>
        /// Internal, so code in this assembly can read or replace it directly; every member
        /// dereferences it on each call, so a replacement takes effect at once.
        /// </summary>
        internal IFileObject decoratedFileObject;

        /// <summary>
        /// The reference is stored as given with no null check, so a null argument surfaces only
        /// when a member is first called.
        /// </summary>
        public DecoratedFileObject(IFileObject decoratedFileObject)
        {
            this.decoratedFileObject = decoratedFileObject;
        }
        
        public virtual IFileObject[] Children
        {
            get
            {
                // Objects obtained through the wrapper, such as children, the parent and resolved
                // files, come back unwrapped and lose this decorator's overrides.
                return decoratedFileObject.Children;
            }
        }
        
        public virtual IFileContent Content
        {
            get
            {
                return decoratedFileObject.Content;
            }
        }
        
        public virtual IFileSystem FileSystem
        {
            get
            {
                // FileSystem and Name come from the inner object, so a cache keyed by file system
                // and name files the wrapper under the same entry as the object it wraps.
                return decoratedFileObject.FileSystem;
            }
        }
        
        public virtual IFileName Name
        {
            get
            {
                return decoratedFileObject.Name;
            }
        }
        
        public virtual IFileObject Parent
        {
            get
            {
                return decoratedFileObject.Parent;
            }
        }
        
        public virtual FileType Type
        {
            get
            {
                return decoratedFileObject.Type;
            }
        }
        
        public virtual Uri URL
        {
            get
            {
                return decoratedFileObject.URL;
            }
        }
        
        public virtual bool Hidden
        {
            get
            {
                return decoratedFileObject.Hidden;
            }
        }
        
        public virtual bool Readable
        {
            get
            {
                return decoratedFileObject.Readable;
            }
        }
        
        public virtual bool Writeable
        {
            get
            {
                return decoratedFileObject.Writeable;
            }
        }
        
        public virtual bool Attached
        {
            get
            {
                return decoratedFileObject.Attached;
            }
        }
        
        public virtual bool ContentOpen
        {
            get
            {
                return decoratedFileObject.ContentOpen;
            }
        }
        
        public virtual FileOperations FileOperations
        {
            get
            {
                return decoratedFileObject.FileOperations;
            }
        }
        
        public virtual bool CanRenameTo(IFileObject newfile)
        {
            return decoratedFileObject.CanRenameTo(newfile);
        }

        public virtual void Close()
        {
            decoratedFileObject.Close();
        }
        
        public virtual void CopyFrom(IFileObject srcFile, IFileSelector selector)
        {
            // The source file is passed through unchanged, whether or not it is itself a
            // decorator.
            decoratedFileObject.CopyFrom(srcFile, selector);
        }
        
        public virtual void CreateFile()
        {
            decoratedFileObject.CreateFile();
        }
        
        public virtual void CreateFolder()
        {
            decoratedFileObject.CreateFolder();
        }
        
        public virtual bool Delete()
        {
            return decoratedFileObject.Delete();
        }
        
        public virtual int Delete(IFileSelector selector)
        {
            return decoratedFileObject.Delete(selector);
        }
        
        public virtual bool Exists
        {
            get
            {
                return decoratedFileObject.Exists;
            }
        }
        
        public virtual void FindFiles(IFileSelector selector, bool depthwise, System.Collections.IList selected)
        {
            decoratedFileObject.FindFiles(selector, depthwise, selected);
        }
        
        public virtual IFileObject[] FindFiles(IFileSelector selector)
        {
            return decoratedFileObject.FindFiles(selector);
        }
        
        public virtual IFileObject GetChild(System.String name)
        {
            return decoratedFileObject.GetChild(name);
        }
        
        public virtual void MoveTo(IFileObject destFile)
        {
            decoratedFileObject.MoveTo(destFile);
        }
        
        public virtual IFileObject ResolveFile(System.String name, NameScope scope)
        {
            return decoratedFileObject.ResolveFile(name, scope);
        }
        
        public virtual IFileObject ResolveFile(System.String path)
        {
            return decoratedFileObject.ResolveFile(path);
        }
        
        public virtual void Refresh()
        {
            // Subclasses that refresh before each call depend on this forwarding to reach the
            // inner object.
            decoratedFileObject.Refresh();
        }
        
        public virtual IFileObject getDecoratedFileObject()
        {
            // Returns only the next layer down; FileObjectUtils loops on it to reach the innermost
            // object.
            return decoratedFileObject;
        }
        
        public override System.String ToString()
        {
            // A wrapper prints exactly like the object it wraps, but Equals and GetHashCode are
            // not overridden, so a wrapper is equal only to itself.
            return decoratedFileObject.ToString();
        }
    }
}
