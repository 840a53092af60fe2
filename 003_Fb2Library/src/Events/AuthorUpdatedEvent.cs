using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после обновления данных об авторе в базе данных.
    /// </summary>
    public class AuthorUpdatedEvent : CompositePresentationEvent<AuthorUpdatedEventArgs> { }
}
