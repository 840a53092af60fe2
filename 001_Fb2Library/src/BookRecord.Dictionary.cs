/*
 * Exposes a book record's metadata both as typed properties and as a read-only string dictionary,
 * and writes it out as a database row. The dictionary view is driven by the static fieldGetters
 * map from key to a Func<BookRecord, string>: enumeration, lookups, Keys, Values and Count consult
 * it and run the getter against this instance at the moment of the call. Add, Clear, Remove and
 * the indexer setter throw NotSupportedException. ExportTo builds a BookInfo from the properties
 * and passes it to insertBook with the supplied DbManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BLToolkit.Data;
using Fb2Library.Entities;

internal sealed partial class BookRecord : DocumentNode, IEnumerable<KeyValuePair<string, string>>, ICollection<KeyValuePair<string, string>>, IDictionary<string, string>, IEnumerable
{
   public int Id { get => this.id; set => this.id = value; }

   public string Title { get => this.title; set => this.title = value; }

   public string SubTitle { get => this.subTitle; set => this.subTitle = value; }

   public string Lang { get => this.lang; set => this.lang = value; }

   public string SrcLang { get => this.srcLang; set => this.srcLang = value; }

   public float Version { get => this.version; set => this.version = value; }

   public string FileType { get => this.fileType; set => this.fileType = value; }

   public long FileSize { get => this.fileSize; set => this.fileSize = value; }

   public DateTime? Created { get => this.created; set => this.created = value; }

   public int? SequenceId { get => this.sequenceId; set => this.sequenceId = value; }

   public string SequenceName { get => this.sequenceName; set => this.sequenceName = value; }

   public string SequenceNumber { get => this.sequenceNumber; set => this.sequenceNumber = value; }

   public string GenreList { get => this.genreList; set => this.genreList = value; }

   public string AuthorList { get => this.authorList; set => this.authorList = value; }

   public string Md5 { get => this.md5; set => this.md5 = value; }

   public string DownloadUrl { get => this.downloadUrl; set => this.downloadUrl = value; }

   /// <summary>
   /// Builds the row field by field and inserts it last. When a subtitle exists, the title comes
   /// from a string-table pattern with Title as argument 0 and SubTitle as argument 1. Text columns
   /// go through TextTruncator with fixed limits, such as 252 for the title and 4 for the sequence
   /// number, while Extension and FilePath are copied as they are. Publication fields are set to
   /// empty strings, and the user is fixed to id 1 with a name from the string table.
   /// </summary>
   public override void ExportTo(DbManager mgr)
   {
      var title = string.IsNullOrEmpty(this.SubTitle) ? this.Title : string.Format(StringTable.Get(363271342), this.Title, this.SubTitle);
      var b = new BookInfo();
      b.BookId = this.Id;
      b.BookTitle = TextTruncator.Truncate(title, 252);
      b.Genrelist = TextTruncator.Truncate(this.GenreList, 1024);
      b.AuthorList = TextTruncator.Truncate(this.AuthorList, 254);
      b.Lang = TextTruncator.Truncate(this.Lang, 10);
      b.SrcLang = TextTruncator.Truncate(this.SrcLang, 10);
      b.Version = NumberConverter.ToText(this.Version);
      b.BookName = string.Empty;
      b.Publisher = string.Empty;
      b.City = string.Empty;
      b.Year = string.Empty;
      b.Isbn = string.Empty;
      b.SequenceId = this.SequenceId;
      b.Sequence = TextTruncator.Truncate(this.SequenceName, 125);
      b.SequenceNumber = TextTruncator.Truncate(this.SequenceNumber, 4);
      b.Extension = this.FileType;
      b.FileSize = this.FileSize;
      // SurrogateId is built from the already truncated BookTitle and AuthorList, so it must stay
      // after those assignments. The two are concatenated, HtmlEntityTagRegex matches are removed,
      // and the result is trimmed, upper-cased invariantly and cut to 252. For "Dune" and "Frank
      // Herbert", with no pattern matches, the result is "DUNEFRANK HERBERT".
      b.SurrogateId = TextTruncator.Truncate(HtmlEntityTagRegex.Replace(b.BookTitle + b.AuthorList, string.Empty).Trim().ToUpperInvariant(), 252);
      b.FilePath = this.DownloadUrl;
      b.Userid = 1;
      b.Username = StringTable.Get(363205023);
      b.DateInserted = this.Created;
      insertBook(mgr, b);
   }

   System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
   {
      return ((IEnumerable<KeyValuePair<string, string>>)this).GetEnumerator();
   }

   System.Collections.Generic.IEnumerator<KeyValuePair<string, string>> System.Collections.Generic.IEnumerable<KeyValuePair<string, string>>.GetEnumerator()
   {
      // Pairs each key of fieldGetters with the string its getter returns for this record,
      // evaluated lazily as the sequence is walked.
      return fieldGetters.Select(entry => new KeyValuePair<string, string>(entry.Key, entry.Value(this)))
                         .GetEnumerator();
   }
   void System.Collections.Generic.ICollection<KeyValuePair<string, string>>.Add(System.Collections.Generic.KeyValuePair<string, string> item)
   { throw new NotSupportedException(); }

   void System.Collections.Generic.ICollection<KeyValuePair<string, string>>.Clear()
   { throw new NotSupportedException(); }

   /// <summary>
   /// Membership tests and copying throw as well, even though the collection reports itself
   /// read-only.
   /// </summary>
   bool System.Collections.Generic.ICollection<KeyValuePair<string, string>>.Contains(System.Collections.Generic.KeyValuePair<string, string> item)
   { throw new NotSupportedException(); }

   void System.Collections.Generic.ICollection<KeyValuePair<string, string>>.CopyTo(System.Collections.Generic.KeyValuePair<string, string>[] arr, int index)
   { throw new NotSupportedException(); }

   bool System.Collections.Generic.ICollection<KeyValuePair<string, string>>.Remove(System.Collections.Generic.KeyValuePair<string, string> item)
   { throw new NotSupportedException(); }

   int System.Collections.Generic.ICollection<KeyValuePair<string, string>>.Count
   { get { return fieldGetters.Count; } }

   bool System.Collections.Generic.ICollection<System.Collections.Generic.KeyValuePair<string, string>>.IsReadOnly
   { get { return true; } }

   bool System.Collections.Generic.IDictionary<string, string>.ContainsKey(string key)
   { return fieldGetters.ContainsKey(key); }

   void System.Collections.Generic.IDictionary<string, string>.Add(string key, string value)
   { throw new NotSupportedException(); }

   bool System.Collections.Generic.IDictionary<string, string>.Remove(string key)
   { throw new NotSupportedException(); }

   /// <summary>
   /// A key absent from fieldGetters yields false, with value set to string.Empty rather than null.
   /// </summary>
   bool System.Collections.Generic.IDictionary<string, string>.TryGetValue(string key, out string value)
   {
      Func<BookRecord, string> func;
      if (fieldGetters.TryGetValue(key, out func))
      {
         value = func(this);
         return true;
      }
      else
      {
         value = string.Empty;
         return false;
      }
   }

   string System.Collections.Generic.IDictionary<string, string>.this[string key]
   {
      get
      {
         // Lookup goes straight through the fieldGetters indexer, so an unknown key is handled
         // there rather than turned into a default; TryGetValue suits keys that may be absent.
         var v = fieldGetters[key];
         return v(this);
      }

      set
      { throw new NotSupportedException(); }

   }

   ICollection<string> System.Collections.Generic.IDictionary<string, string>.Keys { get { return fieldGetters.Keys; } }

   ICollection<string> System.Collections.Generic.IDictionary<string, string>.Values
   {
      get
      {
         // Each access evaluates every getter into a new list and wraps it read-only, so the
         // result does not follow later property changes.
         var lst = fieldGetters.Values.Select(this.InvokeGetter)
                               .ToList();
         return lst.AsReadOnly();
      }
   }

   private string InvokeGetter(Func<BookRecord, string> f)
   {
      return f(this);
   }

   /// <summary>
   /// Uses the invariant culture so that the sign and digits of Id do not depend on the current
   /// culture.
   /// </summary>
   private static string GetId(BookRecord bi)
   {
      return bi.Id.ToString(CultureInfo.InvariantCulture);
   }

   private static string GetMd5(BookRecord bi)
   {
      return bi.Md5;
   }
}
