using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookCollectionChangedEvent"/>.
    /// </summary>
    public class BookCollectionChangedEventArgs : EventArgs { }

    /// <summary>
    /// Событие публикуется после изменения коллекции книг.
    /// </summary>
    public class BookCollectionChangedEvent : CompositePresentationEvent<BookCollectionChangedEventArgs> { }
}
