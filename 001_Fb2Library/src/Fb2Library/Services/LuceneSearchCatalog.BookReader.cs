/*
 * Reads books from a Firebird query one at a time and yields only those whose set insertion and
 * update dates fall within a date window. The same object serves as both the sequence and its
 * cursor. GetEnumerator hands out either this instance or a copy carrying the connection and
 * window. MoveNext opens the command and reader on its first call, then resumes the read loop on
 * later calls. The state field drives this: 0 means not started, 1 reading, 2 just returned a
 * book, and -1 finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.Diagnostics;
using System.Threading;
using Fb2Library.Mapping;
using FirebirdSql.Data.FirebirdClient;

namespace Fb2Library.Services
{
    internal sealed partial class LuceneSearchCatalog : ISearchCatalogManager, System.ComponentModel.Composition.IPartImportsSatisfiedNotification
    {
        private sealed partial class BookReader : IEnumerable<Book>, IEnumerator<Book>
        {
            /// <summary>
            /// A value of -2 marks a sequence that has not been enumerated yet, which GetEnumerator
            /// checks before reusing this instance.
            /// </summary>
            private int state;
            /// <summary>
            /// Recorded so that only the creating thread can take this instance itself as its
            /// enumerator.
            /// </summary>
            private readonly int threadId;
            private Book current;

            // The connection and the half-open window [start, end) the books are read for.
            public FbConnection connection;
            public DateTime start;
            public DateTime end;

            private string sql;
            private DbCommandWrapper command;
            private IObjectReader<Book> reader;
            private Book book;

            [DebuggerHidden]
            public BookReader(int state)
            {
                this.state = state;
                threadId = Thread.CurrentThread.ManagedThreadId;
            }

            bool IEnumerator.MoveNext()
            {
                // Set on each normal exit, so it stays false only when an exception escapes and
                // the finally block then disposes the cursor.
                bool completed = false;
                try
                {
                    switch (state)
                    {
                        case 0:
                            // Held at -1 while opening; state becomes 1 only once the reader
                            // exists, and Dispose treats 1 as holding open resources.
                            state = -1;
                            sql = global::StringTable.ejy(2004289529);
                            command = new DbCommandWrapper(new FbCommand(sql, connection));
                            command.CommandType = CommandType.Text;
                            reader = command.OpenReader<Book>();
                            state = 1;
                            break;
                        // Resuming after a returned book: state goes back to reading and the loop
                        // fetches the next row.
                        case 2:
                            state = 1;
                            break;
                        default:
                            // Finished, or still at -2 because MoveNext was called before
                            // GetEnumerator; completed is set so the finally block does not
                            // dispose.
                            completed = true;
                            return false;
                    }

                    // Read returns null once the rows run out, which ends the loop.
                    while ((book = reader.Read()) != null)
                    {
                        // Half-open window: a date equal to start passes, one equal to end does not.
                        // An unset date never excludes a book, so a book with neither date set
                        // always passes.
                        if (book.DateInserted.HasValue &&
                            !(book.DateInserted >= start && book.DateInserted < end))
                        {
                            continue;
                        }

                        // Both dates must lie in the window when set, so a book inserted before
                        // start but updated inside it is skipped.
                        if (book.DateUpdated.HasValue &&
                            !(book.DateUpdated >= start && book.DateUpdated < end))
                        {
                            continue;
                        }

                        // State 2 makes the next MoveNext resume this loop rather than reopen the
                        // query.
                        current = book;
                        state = 2;
                        completed = true;
                        return true;
                    }

                    // Closing here frees the reader and command and sets state to -1, so any later
                    // call returns false.
                    CloseReader();
                    completed = true;
                    return false;
                }
                finally
                {
                    if (!completed)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            Book IEnumerator<Book>.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get { return current; }
            }

            [DebuggerHidden]
            IEnumerator<Book> IEnumerable<Book>.GetEnumerator()
            {
                // The first enumeration on the creating thread uses this instance; any other gets
                // its own copy.
                if (state == -2 && threadId == Thread.CurrentThread.ManagedThreadId)
                {
                    state = 0;
                    return this;
                }
                // The copy starts at state 0 and opens its own command and reader, sharing only
                // the connection and window.
                return new BookReader(0) { connection = connection, start = start, end = end };
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<Book>)this).GetEnumerator();
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                // Resetting is not supported; calling GetEnumerator again gives a new cursor that
                // reruns the query.
                throw new NotSupportedException();
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // Stopping in the middle of the reading closes the reader and the command.
                if (state == 1 || state == 2)
                {
                    CloseReader();
                }
            }

            private void CloseReader()
            {
                // Set first, so the cursor counts as finished even if disposing throws, and
                // Dispose will not try to close it again.
                state = -1;
                // The try/finally still disposes the command when disposing the reader throws.
                try
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
                finally
                {
                    if (command != null)
                    {
                        command.Dispose();
                    }
                }
            }
        }
    }
}
