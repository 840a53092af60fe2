using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ImportCompletedEvent"/>.
    /// </summary>
    public class ImportCompletedEventArgs : EventArgs {
        private readonly int totalBooks;
        private readonly int importedBooks;

        public ImportCompletedEventArgs(int totalBooks, int importedBooks) {
            this.totalBooks = totalBooks;
            this.importedBooks = importedBooks;
        }

        public int TotalBooks {
            get { return totalBooks; }
        }

        public int ImportedBooks {
            get { return importedBooks; }
        }
    }

    /// <summary>
    /// Событие публикуется после завершения импорта.
    /// </summary>
    public class ImportCompletedEvent : CompositePresentationEvent<ImportCompletedEventArgs> { }
}
