using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после обновления данных в коллекции книг.
    /// </summary>
    public class BookUpdatedEvent : CompositePresentationEvent<BookUpdatedEventArgs> { }
}
