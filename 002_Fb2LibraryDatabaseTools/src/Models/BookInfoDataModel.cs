/*
 * LINQ to SQL mapping of BOOK-table columns onto a book count, earliest and latest dates, and a
 * total size.
 */
using System;
using System.Data.Linq.Mapping;

namespace Fb2Library.DatabaseTools.Models {
    [Table(Name="BOOK")]
    class BookInfoDataModel {
        [Column(Name="BOOKCOUNT")] public int BookCount { get; set; }
        [Column(Name="MINDATE")] public DateTime FirstBook { get; set; }
        [Column(Name="MAXDATE")] public DateTime LastBook { get; set; }
        [Column(Name="TOTALSIZE")] public long TotalSize { get; set; }
    }
}
