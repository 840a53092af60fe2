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
            private int lkt;
            private readonly int lku;
            private Book lks;

            // The connection and the half-open window [lkx, lkz) the books are read for.
            public FbConnection lkv;
            public DateTime lkx;
            public DateTime lkz;

            private string llb;
            private DbCommandWrapper llc;
            private IObjectReader<Book> lld;
            private Book lle;

            [DebuggerHidden]
            public BookReader(int state)
            {
                lkt = state;
                lku = Thread.CurrentThread.ManagedThreadId;
            }

            bool IEnumerator.MoveNext()
            {
                bool completed = false;
                try
                {
                    // States: 0 before the first call, 1 while reading, 2 after yielding a book;
                    // any other value ends enumeration.
                    switch (lkt)
                    {
                        case 0:
                            // A failure during setup leaves state -1, so later calls return false.
                            lkt = -1;
                            llb = global::StringTable.ejy(2004289529);
                            llc = new DbCommandWrapper(new FbCommand(llb, lkv));
                            llc.CommandType = CommandType.Text;
                            lld = llc.OpenReader<Book>();
                            lkt = 1;
                            break;
                        case 2:
                            lkt = 1;
                            break;
                        default:
                            completed = true;
                            return false;
                    }

                    while ((lle = lld.Read()) != null)
                    {
                        // Half-open window: a date equal to lkx passes, one equal to lkz does not.
                        // An unset date never excludes a book, so a book with neither date set
                        // always passes.
                        if (lle.DateInserted.HasValue &&
                            !(lle.DateInserted >= lkx && lle.DateInserted < lkz))
                        {
                            continue;
                        }

                        // Both dates must lie in the window when set, so a book inserted before
                        // lkx but updated inside it is skipped.
                        if (lle.DateUpdated.HasValue &&
                            !(lle.DateUpdated >= lkx && lle.DateUpdated < lkz))
                        {
                            continue;
                        }

                        lks = lle;
                        lkt = 2;
                        completed = true;
                        return true;
                    }

                    llg();
                    completed = true;
                    return false;
                }
                finally
                {
                    // Only an escaping exception gets here with completed false; the enumerator is
                    // disposed before it propagates.
                    if (!completed)
                    {
                        ((IDisposable)this).Dispose();
                    }
                }
            }

            Book IEnumerator<Book>.Current
            {
                [DebuggerHidden]
                get { return lks; }
            }

            object IEnumerator.Current
            {
                [DebuggerHidden]
                get { return lks; }
            }

            [DebuggerHidden]
            IEnumerator<Book> IEnumerable<Book>.GetEnumerator()
            {
                // The first enumeration on the creating thread uses this instance; any other gets
                // its own copy.
                if (lkt == -2 && lku == Thread.CurrentThread.ManagedThreadId)
                {
                    lkt = 0;
                    return this;
                }
                return new BookReader(0) { lkv = lkv, lkx = lkx, lkz = lkz };
            }

            [DebuggerHidden]
            IEnumerator IEnumerable.GetEnumerator()
            {
                return ((IEnumerable<Book>)this).GetEnumerator();
            }

            [DebuggerHidden]
            void IEnumerator.Reset()
            {
                throw new NotSupportedException();
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
                // Stopping in the middle of the reading closes the reader and the command.
                if (lkt == 1 || lkt == 2)
                {
                    llg();
                }
            }

            private void llg()
            {
                lkt = -1;
                try
                {
                    if (lld != null)
                    {
                        lld.Dispose();
                    }
                }
                finally
                {
                    if (llc != null)
                    {
                        llc.Dispose();
                    }
                }
            }
        }
    }
}
