using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Публикуется перед добавлением нового автора в базу данных.
    /// </summary>
    public class AddingAuthorEvent : CompositePresentationEvent<AuthorAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления нового автора в базу данных.
    /// </summary>
    public class AuthorAddedEvent : CompositePresentationEvent<AuthorAddedEventArgs> { }
}
