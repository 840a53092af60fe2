using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после удаления серии из базы данных.
    /// </summary>
    public class BookSerieRemovedEvent : CompositePresentationEvent<BookSerieRemovedEventArgs> { }
}
