using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="AuthorRemovedEvent"/>.
    /// </summary>
    public class AuthorRemovedEventArgs : EventArgs {
        private readonly Author author;

        public AuthorRemovedEventArgs(Author author) {
            this.author = author;
        }

        public Author Author {
            get { return author; }
        }
    }

    /// <summary>
    /// Событие публикуется после удаления автора из базы данных.
    /// </summary>
    public class AuthorRemovedEvent : CompositePresentationEvent<AuthorRemovedEventArgs> { }
}
