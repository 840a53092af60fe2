using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="AuthorUpdatedEvent"/>.
    /// </summary>
    public class AuthorUpdatedEventArgs : EventArgs {
        private readonly Author author;

        public AuthorUpdatedEventArgs(Author author) {
            this.author = author;
        }

        public Author Author {
            get { return author; }
        }
    }

    /// <summary>
    /// Событие публикуется после обновления данных об авторе в базе данных.
    /// </summary>
    public class AuthorUpdatedEvent : CompositePresentationEvent<AuthorUpdatedEventArgs> { }
}
