using System;
using System.Data.SQLite;

namespace Fb2Library.Data
{
    /// <summary>
    /// Incremental access to one blob cell of a row (sqlite3_blob), written in sequence from its
    /// start. The cell's size is fixed beforehand, with zeroblob(n).
    /// </summary>
    public sealed class SQLiteBlob : IDisposable
    {
        private readonly System.Data.SQLite.SQLiteBlob blob;
        private int position;

        public SQLiteBlob(SQLiteConnection connection, string tableName, string columnName, long rowId, SQLiteBlobAccess access)
        {
            blob = System.Data.SQLite.SQLiteBlob.Create(connection, "main", tableName, columnName, rowId, access == SQLiteBlobAccess.Read);
        }

        /// <summary>
        /// Writes count bytes of buffer, from offset, after the bytes written before.
        /// </summary>
        public void Write(byte[] buffer, int offset, int count)
        {
            if (offset != 0)
            {
                byte[] part = new byte[count];
                Buffer.BlockCopy(buffer, offset, part, 0, count);
                buffer = part;
            }
            blob.Write(buffer, count, position);
            position += count;
        }

        public void Dispose()
        {
            blob.Dispose();
        }
    }
}
