using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после удаления автора из базы данных.
    /// </summary>
    public class AuthorRemovedEvent : CompositePresentationEvent<AuthorRemovedEventArgs> { }
}
