using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookCollectionAddedEvent"/>.
    /// </summary>
    public class BookCollectionAddedEventArgs : EventArgs { }

    /// <summary>
    /// Событие публикуется после добавления новой коллекции книг.
    /// </summary>
    public class BookCollectionAddedEvent : CompositePresentationEvent<BookCollectionAddedEventArgs> { }
}
