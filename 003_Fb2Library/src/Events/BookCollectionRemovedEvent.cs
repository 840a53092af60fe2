using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookCollectionRemovedEvent"/>.
    /// </summary>
    public class BookCollectionRemovedEventArgs : EventArgs { }

    /// <summary>
    /// Событие публикуется после удаления коллекции книг.
    /// </summary>
    public class BookCollectionRemovedEvent : CompositePresentationEvent<BookCollectionRemovedEventArgs> { }
}
