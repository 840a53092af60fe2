using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;
using Fb2Library.Services;

namespace Fb2Library.Events {
    /// <summary>
    /// The book whose metadata was written, the file it came from and the fields that were written.
    /// </summary>
    public class UpdateMetadataCompleteEventArgs : EventArgs {
        private readonly string fileName;
        private readonly UpdateBookFields bookProperties;
        private readonly BookInfo book;

        public UpdateMetadataCompleteEventArgs(string fileName, UpdateBookFields bookProperties, BookInfo book) {
            this.fileName = fileName;
            this.bookProperties = bookProperties;
            this.book = book;
        }

        public string FileName {
            get { return fileName; }
        }

        public UpdateBookFields BookProperties {
            get { return bookProperties; }
        }

        public BookInfo Book {
            get { return book; }
        }
    }

    /// <summary>
    /// Published once the transaction that wrote a book's metadata has committed.
    /// </summary>
    public class UpdateBookMetadataCompleteEvent : CompositePresentationEvent<UpdateMetadataCompleteEventArgs> { }
}
