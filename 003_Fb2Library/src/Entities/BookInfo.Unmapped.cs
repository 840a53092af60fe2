/*
 * Extends the BookInfo entity with three kinds of members. The MapIgnore properties are left out
 * of reads and writes of the row. An Order enum lists sort choices. Helper methods open the book's
 * cover or file as a Stream through ArchiveExtensions.
 */
using System;
using System.IO;
using BLToolkit.Mapping;
using BLToolkit.DataAccess;
using BLToolkit.Reflection;
using Fb2Library.Utility;
using System.Diagnostics.CodeAnalysis;

namespace Fb2Library.Entities
{
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    public partial class BookInfo
    {
        [MapIgnore]
        public virtual string AuthorsList { get; set; }
        [MapIgnore]
        public virtual string TranslatorsList { get; set; }
        [MapIgnore]
        public virtual string GenresList { get; set; }
        [MapIgnore]
        public virtual string SequencesList { get; set; }
        [MapIgnore]
        public virtual string CollectionName { get; set; }

        [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1602:EnumerationItemsMustBeDocumented")]
        public enum Order
        {
            /// <summary>
            /// Random is -1. The other values count up from 0, so ByFilenameAsc is 1 and
            /// ByFilenameDesc is 2.
            /// </summary>
            Random = -1,
            ByOrderNum = 0,
            ByFilenameAsc,
            ByFilenameDesc
        }

        public virtual Stream GetCoverStream()
        {
            // The key-less overload passes null as the key.
            return ArchiveExtensions.GetCoverStream(this, null);
        }

        public virtual Stream GetCoverStream(string key)
        {
            return ArchiveExtensions.GetCoverStream(this, key);
        }

        public virtual Stream GetBookFileStream()
        {
            return ArchiveExtensions.GetFileStream(this);
        }
    }
}
