/*
 * Keeps book file contents for SQL Server in the BOOK_STORAGE table, keyed by book id and
 * upper-cased extension, next to the BOOK rows that hold the file name. Reading loads the stored
 * file name and the whole binary column into a memory stream, then passes them to the base class.
 * Storing records the file name, makes sure a storage row exists, clears it, and streams the
 * content into it in 4096-byte chunks with .WRITE. Deleting clears the file name and removes the
 * storage row for the book's current extension. BLToolkit data errors from storing and deleting
 * are rethrown as DatabaseException.
 */
namespace Fb2Library.SqlServer.ConnectionProvider
{
   using System;
   using System.ComponentModel.Composition;
   using System.Data;
   using System.Data.Linq.Mapping;
   using System.Data.SqlClient;
   using System.IO;
   using System.Linq;
   using System.Transactions;

   using BLToolkit.Data;
   using BLToolkit.Data.Linq;
   using BLToolkit.DataAccess;

   using Fb2Library.Entities;
   using Fb2Library.Providers;
   using Fb2Library.Services;
   using Fb2Library.Storage;

   using DataException = BLToolkit.Data.DataException;
   using Transaction = System.Transactions.Transaction;

   [Export(typeof(SqlServerDatabaseStorage))]
   internal class SqlServerDatabaseStorage : DatabaseStorage
   {
      private readonly IConnectionProvider connectionProvider;

      [ImportingConstructor]
      public SqlServerDatabaseStorage(IConnectionProvider connectionProvider, IMimeDatabase mimeDatabase, IBookFormatFactory formatFactory, IBookMetadataService bookMetadataService, IBookInfoService bookInfoService)
         : base(connectionProvider, mimeDatabase, formatFactory, bookMetadataService, bookInfoService)
      {
         this.connectionProvider = connectionProvider;
      }

      /// <summary>
      /// A book counts as existing only when its BOOK row has a BOOK_STORAGE row with the same id
      /// and extension, so a book with metadata but no stored content returns false.
      /// </summary>
      public override bool IsBookExists(BookInfo book)
      {
         if (book == null)
            throw new ArgumentNullException("book");

         using (var db = this.connectionProvider.CreateDbManager(this.connectionProvider.ConnectionString))
         {
            var item = (from b in db.GetTable<BookInfo>()
                        join s in db.GetTable<BookStorage>()
                        on new { b.BookId, Ext = b.Extension } equals new { s.BookId, s.Ext }
                        where b.BookId == book.BookId
                        select new BookInfo { BookId = b.BookId }).FirstOrDefault();

            return item != null;
         }
      }

      protected override Stream GetBookContent(DbManager db, BookInfo book, IMimeType mimeType)
      {
         db.SetCommand("SELECT BOOK.FILENAME, BOOK_STORAGE.TEXT " +
                         "FROM BOOK INNER JOIN BOOK_STORAGE " +
                         "ON BOOK.BOOKID = BOOK_STORAGE.BOOKID AND BOOK.EXT = BOOK_STORAGE.EXT " +
                         "WHERE BOOK.BOOKID = @bookid",
             db.Parameter("@bookId", DbType.Int32))
             .Parameter("@bookId").Value = book.BookId;

         // SequentialAccess requires columns to be read in order, so the file name (column 0) is
         // read before the binary column (column 1).
         using (var reader = (SqlDataReader)db.ExecuteReader(CommandBehavior.SequentialAccess))
         {
            if (!reader.Read())
               throw new BookNotFoundException();
            if (reader.IsDBNull(0))
               throw new BookNotFoundException();

            var fileNameInStore = reader.GetString(0);
            if (string.IsNullOrEmpty(fileNameInStore))
               throw new BookNotFoundException();

            MemoryStream mem;
            // With a null buffer, GetBytes returns the field's length. The content is then read in
            // one call into an array of exactly that size, and an empty field gives an empty
            // stream.
            var size = reader.GetBytes(1, 0, null, 0, 0);
            if (size > 0)
            {
               var buff = new byte[size];
               reader.GetBytes(1, 0, buff, 0, buff.Length);

               mem = new MemoryStream(buff);
            }
            else
               mem = new MemoryStream();

            return base.GetBookContent(book, mem, fileNameInStore, mimeType);
         }
      }

      protected override void StoreBook(DbManager db, BookInfo book, IMimeType mimeType, string bookFilename, Stream stream)
      {
         try
         {
            // The first character is dropped and the rest upper-cased, so ".fb2" becomes "FB2",
            // the form stored in the EXT column.
            var extension = mimeType.DefaultExtension;
            if (!string.IsNullOrEmpty(extension))
               extension = extension.Substring(1).ToUpperInvariant();

            db.GetTable<BookInfo>().Where(x => x.BookId == book.BookId).Update(x => new BookInfo
            {
               FileName = bookFilename
            });

            // BookStorageTable is queried instead of BookStorage so that Id is read as a Guid.
            var storageRecord = db.GetTable<BookStorageTable>()
                                  .Where(x => x.BookId == book.BookId && x.Ext == extension)
                                  .Select(x => new BookStorageTable { Id = x.Id })
                                  .FirstOrDefault();

            if (storageRecord == null)
            {
               storageRecord = new BookStorageTable();

               // The new row starts with a one-byte value rather than NULL, because .WRITE cannot
               // update a NULL column. OUTPUT inserted.Id returns the generated Guid key.
               db.SetCommand(
                  "INSERT INTO BOOK_STORAGE (BOOKID, EXT, [TEXT]) " + 
                  "OUTPUT inserted.Id " +
                  "VALUES (@bookid, @extension, 0x0)",
                  db.Parameter("@bookid", DbType.Int32),
                  db.Parameter("@extension", DbType.String))
                  .Parameter("@bookid").Value = book.BookId;
               db.Parameter("@extension").Value = extension;

               var objId = db.ExecuteScalar();
               storageRecord.Id = (Guid)objId;
            }

            var buffer = new byte[4096];
            using (var cmd = (SqlCommand)db.Connection.CreateCommand())
            {
               cmd.CommandText = "UPDATE BOOK_STORAGE SET [Text] .WRITE(@buffer, @offset, @length) WHERE ID = @id";
               cmd.CommandType = CommandType.Text;

               // Declare Parameters
               cmd.Parameters.Add("@id", SqlDbType.UniqueIdentifier);
               cmd.Parameters.Add("@buffer", SqlDbType.Binary, buffer.Length);
               cmd.Parameters.Add("@offset", SqlDbType.Int);
               cmd.Parameters.Add("@length", SqlDbType.Int);
               cmd.Prepare();

               // Init with blank value so it can be appended by Buffer-Chunks
               cmd.Parameters["@id"].Value = storageRecord.Id;
               cmd.Parameters["@buffer"].Value = DBNull.Value;
               cmd.Parameters["@offset"].Value = 0;
               cmd.Parameters["@length"].Value = DBNull.Value;
               // Writing NULL at offset 0 with a NULL length truncates the column to empty, so a
               // re-stored shorter file leaves no old trailing bytes.
               cmd.ExecuteNonQuery();

               // The parameter keeps pointing at the same array, so each Read refills what gets
               // sent. @length limits the write to the bytes just read, so leftovers from an
               // earlier chunk are never written.
               cmd.Parameters["@buffer"].Value = buffer;

               var offset = 0;
               int count;
               do
               {
                  count = stream.Read(buffer, 0, buffer.Length);
                  if (count > 0)
                  {
                     cmd.Parameters["@offset"].Value = offset;
                     cmd.Parameters["@length"].Value = count;
                     cmd.ExecuteNonQuery();
                  }

                  // For a 10000-byte stream, the loop writes 4096 bytes at 0, 4096 at 4096, then
                  // 1808 at 8192. The next Read returns 0 and the loop ends.
                  offset = offset + count;
               }
               while (count > 0);
            }
         }
         catch (DataException e)
         {
            throw new DatabaseException(e.Message, e);
         }
      }

      protected override void DeleteBook(DbManager db, Transaction transaction, BookInfo book)
      {
         try
         {
            // The query is deferred and only runs at FirstOrDefault, after the update. That is
            // still correct, because the update changes FileName, not Extension.
            var cursor = db.GetTable<BookInfo>()
                           .Where(b => b.BookId == book.BookId)
                           .Select(b => new { b.Extension });

            db.GetTable<BookInfo>()
              .Where(x => x.BookId == book.BookId)
              .Set(x => x.FileName, (string)null)
              .Update();

            var item = cursor.FirstOrDefault();
            // Only the storage row for the book's current extension is deleted; rows under other
            // extensions stay.
            if (item != null)
            {
               db.GetTable<BookStorage>()
                 .Where(x => x.BookId == book.BookId && x.Ext == item.Extension)
                 .Delete();
            }
         }
         catch (DataException e)
         {
            throw new DatabaseException(e.Message, e);
         }
      }

      /// <summary>
      /// Remaps Id as a Guid identity on the BOOK_STORAGE Id column, hiding the inherited Id, so
      /// lookups and the inserted key use the Guid.
      /// </summary>
      [Table(Name = "BOOK_STORAGE")]
      private class BookStorageTable : BookStorage
      {
         [Identity]
         [Column(Name = "Id")]
         new public Guid Id { get; set; }
      }
   }
}
