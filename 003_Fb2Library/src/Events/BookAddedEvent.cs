using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Публикуется перед добавлением новой книги в коллекцию.
    /// </summary>
    public class AddingBookEvent : CompositePresentationEvent<BookAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления новой книги в коллекцию.
    /// </summary>
    public class BookAddedEvent : CompositePresentationEvent<BookAddedEventArgs> { }
}
