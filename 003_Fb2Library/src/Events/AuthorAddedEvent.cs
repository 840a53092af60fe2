using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="AuthorAddedEvent"/>.
    /// </summary>
    public class AuthorAddedEventArgs : EventArgs {
        private readonly Author author;

        public AuthorAddedEventArgs(Author author) {
            this.author = author;
        }

        public Author Author {
            get { return author; }
        }
    }

    /// <summary>
    /// Публикуется перед добавлением нового автора в базу данных.
    /// </summary>
    public class AddingAuthorEvent : CompositePresentationEvent<AuthorAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления нового автора в базу данных.
    /// </summary>
    public class AuthorAddedEvent : CompositePresentationEvent<AuthorAddedEventArgs> { }
}
