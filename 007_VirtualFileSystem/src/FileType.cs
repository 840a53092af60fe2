using System;
namespace VirtualFileSystem
{
    /// <summary> Indicates the type of a  IFileObject.
    /// </summary>
    public sealed class FileType
    {
        /// <summary>  A folder that contains children.</summary>
        public static readonly FileType Folder = new FileType("Folder", true, false, true);
        
        /// <summary>  A normal file that has content.</summary>
        public static readonly FileType File = new FileType("File", false, true, true);
        
        /// <summary>  A file that has both children and content.</summary>
        public static readonly FileType FileOrFolder = new FileType("FileOrFolder", true, true, true);
        
        /// <summary>  An imaginary file, which does not exist, but may have child
        /// which are deleted, imaginary, or have content.
        /// </summary>
        public static readonly FileType Imaginary = new FileType("Imaginary", false, false, false);

        private readonly String name;
        private readonly bool hasChildren;
        private readonly bool hasContent;
        private readonly bool hasAttributes;
        
        /// <summary>
        /// Only the four static instances exist, so reference equality is enough to compare types.
        /// </summary>
        private FileType(String name, bool hasChildren, bool hasContent, bool hasAttrs)
        {
            this.name = name;
            this.hasChildren = hasChildren;
            this.hasContent = hasContent;
            this.hasAttributes = hasAttrs;
        }
        
        public override String ToString()
        {
            return name;
        }

        public String Name
        {
            get
            {
                return name;
            }
        }
        
        /// <summary>  Returns true if this type can have child files.</summary>
        public bool HasChildren
        {
            get
            {
                return hasChildren;
            }
        }
        
        /// <summary>  Returns true if this type can have file content.</summary>
        public bool HasContent
        {
            get
            {
                return hasContent;
            }
        }
        
        /// <summary>  Returns true if this type can have text attributes.</summary>
        public bool HasAttributes
        {
            get
            {
                return hasAttributes;
            }
        }
    }
}
