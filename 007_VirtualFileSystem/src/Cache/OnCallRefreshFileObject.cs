/*
 * Wraps another file object and calls Refresh before each overridden query or operation, then
 * passes the call through the base decorator to the wrapped object, so each answer reflects state
 * refreshed just before it. Refresh itself is inherited and forwards to the wrapped object.
 * Members not overridden here, such as Name, Parent, FileSystem, URL, Attached, ContentOpen and
 * CanRenameTo, pass straight through without a refresh.
 */
using System;
using VirtualFileSystem.impl;
namespace VirtualFileSystem.Cache
{
    /// <summary> A file object that delegates to another file object, and refreshes its state
    /// before performing each operation on the file.
    /// </summary>
    public class OnCallRefreshFileObject:DecoratedFileObject
    {
        /// <summary>
        /// The wrapped object is stored by the base class and receives both the refresh and the
        /// delegated call for every overridden member.
        /// </summary>
        public OnCallRefreshFileObject(IFileObject fileObject):base(fileObject)
        {
        }
        
        public override IFileObject[] Children
        {
            get
            {
                Refresh();
                // Children come back exactly as the wrapped object returns them, not wrapped in
                // this class, so calls made on them later do not refresh first.
                return base.Children;
            }
        }
        
        public override IFileContent Content
        {
            get
            {
                Refresh();
                return base.Content;
            }
        }

        public override FileType Type
        {
            get
            {
                Refresh();
                return base.Type;
            }
        }
        
        public override bool Hidden
        {
            get
            {
                Refresh();
                return base.Hidden;
            }
        }
        
        public override bool Readable
        {
            get
            {
                Refresh();
                return base.Readable;
            }
        }
        
        public override bool Writeable
        {
            get
            {
                Refresh();
                return base.Writeable;
            }
        }
        
        public override void Close()
        {
            // Even closing is preceded by a refresh, keeping the refresh-then-delegate order the
            // same for every overridden member.
            Refresh();
            base.Close();
        }
        
        public override void CopyFrom(IFileObject srcFile, IFileSelector selector)
        {
            Refresh();
            base.CopyFrom(srcFile, selector);
        }
        
        public override void CreateFile()
        {
            Refresh();
            base.CreateFile();
        }
        
        public override void CreateFolder()
        {
            Refresh();
            base.CreateFolder();
        }
        
        public override bool Delete()
        {
            Refresh();
            return base.Delete();
        }
        
        public override int Delete(IFileSelector selector)
        {
            Refresh();
            return base.Delete(selector);
        }
        
        public override bool Exists
        {
            get
            {
                Refresh();
                return base.Exists;
            }
        }
        
        public override void FindFiles(IFileSelector selector, bool depthwise, System.Collections.IList selected)
        {
            Refresh();
            base.FindFiles(selector, depthwise, selected);
        }
        
        public override IFileObject[] FindFiles(IFileSelector selector)
        {
            Refresh();
            return base.FindFiles(selector);
        }
        
        public override IFileObject GetChild(System.String name)
        {
            Refresh();
            return base.GetChild(name);
        }
        
        public override void MoveTo(IFileObject destFile)
        {
            Refresh();
            base.MoveTo(destFile);
        }
        
        /// <summary>
        /// Files resolved here come back unwrapped, so further calls on them get no automatic
        /// refresh unless the caller wraps them again.
        /// </summary>
        public override IFileObject ResolveFile(System.String name, NameScope scope)
        {
            Refresh();
            return base.ResolveFile(name, scope);
        }
        
        public override IFileObject ResolveFile(System.String path)
        {
            Refresh();
            return base.ResolveFile(path);
        }
    }
}
