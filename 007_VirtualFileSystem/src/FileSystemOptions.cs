/*
 * Holds configuration values keyed by a Type together with an option name in a SortedList, so the
 * same option name under different types stays separate. FileSystemConfigBuilder reads and writes
 * these values through the internal setOption, getOption and hasOption, passing its ConfigClass as
 * the type.
 */
using System;
using System.Collections;

namespace VirtualFileSystem
{
    /// <summary> FileSystem configuration options holder.
    /// Each FileSystem can implement a subclass of  FileSystemConfigBuilder to hold
    /// up it's own set of configuration options
    /// </summary>
    public class FileSystemOptions 
    {
        class FileSystemOptionKey:IComparable
        {
            private Type fileSystemClass;
            private String name;
            
            internal FileSystemOptionKey(Type fileSystemClass, System.String name)
            {
                this.fileSystemClass = fileSystemClass;
                this.name = name;
            }

            /// <summary>
            /// SortedList orders and matches keys with this method: an ordinal comparison of the
            /// type's full name, then of the option name, so two types with equal full names share
            /// entries.
            /// </summary>
            public int CompareTo(object o)
            {
                FileSystemOptionKey other = (FileSystemOptionKey) o;
                int i = String.CompareOrdinal(fileSystemClass.FullName, other.fileSystemClass.FullName);
                if (i != 0)
                {
                    return i;
                }
                return string.CompareOrdinal(name, other.name);
            }
            
            public override bool Equals(System.Object o)
            {
                if (this == o)
                    return true;
                if (o == null || GetType() != o.GetType())
                    return false;

                FileSystemOptionKey that = (FileSystemOptionKey) o;

                if (!fileSystemClass.Equals(that.fileSystemClass))
                    return false;
                if (!name.Equals(that.name))
                    return false;

                return true;
            }
            
            public override int GetHashCode()
            {
                int result = fileSystemClass.GetHashCode();
                // Folds both hashes; a type hash of 3 and a name hash of 5 give 29*3+5 = 92, with
                // overflow wrapping around.
                result = 29 * result + name.GetHashCode();
                return result;
            }
        }
        
        public FileSystemOptions()
        {
        }

        internal virtual void setOption(Type fileSystemClass, String name, Object value_Renamed)
        {
            // Setting a key that already exists replaces its value.
            options[new FileSystemOptionKey(fileSystemClass, name)] = value_Renamed;
        }
        
        internal virtual Object getOption(Type fileSystemClass, String name)
        {
            FileSystemOptionKey key = new FileSystemOptionKey(fileSystemClass, name);
            // A key never set yields null, just as a key set to null does; hasOption tells the two
            // apart.
            return options[key];
        }
        
        internal virtual bool hasOption(Type fileSystemClass, String name)
        {
            FileSystemOptionKey key = new FileSystemOptionKey(fileSystemClass, name);
            return options.Contains(key);
        }
        
        /// <summary>  Compares options</summary>
        public virtual int compareTo(FileSystemOptions other)
        {
            // Sets with fewer options sort first; two non-empty sets of equal size are ordered by
            // the hash codes of the lists themselves, not by their entries.
            if (this == other) return 0;

            int sz1 = options == null ? 0 : options.Count;
            int sz2 = other.options == null ? 0 : other.options.Count;

            if (sz1 < sz2)
                return - 1;
            if (sz1 > sz2)
                return 1;
            if (sz1 == 0)
                return 0;
            int h1 = options.GetHashCode();
            int h2 = other.options.GetHashCode();
            if (h1 < h2)
                return - 1;
            if (h1 > h2)
                return 1;
            return 0;
        }

        private readonly IDictionary options = new SortedList();
    }
}
