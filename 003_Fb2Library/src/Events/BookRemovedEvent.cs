using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после удаления книги из коллекции.
    /// </summary>
    public class BookRemovedEvent : CompositePresentationEvent<BookRemovedEventArgs> { }
}
