/*
 * Nested helper types for the Lucene catalog: a book row with author and translator lists,
 * collections keyed by an integer id, a stored-field visitor and a writer wrapper. The indexer
 * fills a Book from the database reader. It looks up the book's author and translator in the
 * id-keyed collections and turns the book into a Lucene document. The search reads back only the
 * id field of each hit through the visitor.
 */
using System;
using System.Collections.ObjectModel;
using System.Data.Linq.Mapping;
using Fb2Library.Entities;
using Lucene.Net.Analysis;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;

namespace Fb2Library.Services
{
    internal sealed partial class LuceneSearchCatalog
    {
        /// <summary>
        /// The table and column attributes map the author, translator and rate columns of the book
        /// table onto this type; TimeStamp and the two collections have no column mapping.
        /// </summary>
        [Table(Name="BOOK")]
        private sealed class Book : BookInfo
        {
            /// <summary>
            /// Created once in the constructor and never replaced; the indexer adds at most one
            /// author and one translator to each book.
            /// </summary>
            private readonly AuthorCollection _authors;

            private readonly TranslatorCollection _translators;

            private int? _authorId;

            private int? _translatorId;

            private int? _libraryRate;

            private DateTime _timeStamp;

            public Book()
            {
                _authors = new AuthorCollection();
                _translators = new TranslatorCollection();
            }

            [Column(Name = "AUTORID")]
            public int? AuthorId
            {
                get { return _authorId; }
                set { _authorId = value; }
            }

            [Column(Name = "TRANSLATEID")]
            public int? TranslatorId
            {
                get { return _translatorId; }
                set { _translatorId = value; }
            }

            [Column(Name = "LIBRATE")]
            public int? LibraryRate
            {
                get { return _libraryRate; }
                set { _libraryRate = value; }
            }

            public DateTime TimeStamp
            {
                get { return _timeStamp; }
                set { _timeStamp = value; }
            }

            public AuthorCollection Authors
            {
                get { return _authors; }
            }

            public TranslatorCollection Translators
            {
                get { return _translators; }
            }
        }

        private sealed class BookCollection2 : KeyedCollection<int, Book>
        {
            protected override int GetKeyForItem(Book item)
            {
                return item.BookId;
            }
        }

        /// <summary>
        /// KeyedCollection throws on a second item with an existing key, so callers check Contains
        /// before Add.
        /// </summary>
        private sealed class AuthorCollection : KeyedCollection<int, Author>
        {
            protected override int GetKeyForItem(Author item)
            {
                return item.Id;
            }
        }

        private sealed class TranslatorCollection : KeyedCollection<int, Author>
        {
            protected override int GetKeyForItem(Author item)
            {
                return item.Id;
            }
        }

        private sealed class ContentFieldSelector : DocumentStoredFieldVisitor
        {
            /// <summary>
            /// Loads field "1", the book id. Once that field is loaded, any other field stops the
            /// visit; before it, other fields are skipped, so only the id is read.
            /// </summary>
            public override Status NeedsField(FieldInfo fieldInfo)
            {
                if (string.Compare(fieldInfo.Name, "1", StringComparison.Ordinal) == 0)
                {
                    return Status.YES;
                }

                return Document.Fields.Count > 0 ? Status.STOP : Status.NO;
            }
        }

        /// <summary>
        /// Pairs the writer with a count of documents passed to it. Being a struct, a copy gets its
        /// own counter, so it is used through a single local variable.
        /// </summary>
        private struct IndexWriterHandle
        {
            private readonly IndexWriter _writer;

            public int documentCount;

            public IndexWriterHandle(IndexWriter writer)
            {
                _writer = writer;
                documentCount = 0;
            }

            public IndexWriter Writer
            {
                get { return _writer; }
            }
        }
    }
}
