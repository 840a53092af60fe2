using System.ComponentModel;
using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="CurrentUserChangedEvent"/>.
    /// </summary>
    public class CurrentUserChangedEventArgs : EventArgs {
        private readonly int oldUserId;
        private readonly string oldUserName;

        /// <summary>
        /// Takes the user that was current before the change.
        /// </summary>
        public CurrentUserChangedEventArgs(int oldUserId, string oldUserName) {
            this.oldUserId = oldUserId;
            this.oldUserName = oldUserName;
        }

        public int OldUserId {
            get { return oldUserId; }
        }

        public string OldUserName {
            get { return oldUserName; }
        }
    }

    /// <summary>
    /// Событие публикуется перед изменением текущего пользователя.
    /// </summary>
    public class CurrentUserChangingEvent : CompositePresentationEvent<CancelEventArgs> { }

    /// <summary>
    /// Событие публикуется после изменения текущего пользователя.
    /// </summary>
    public class CurrentUserChangedEvent : CompositePresentationEvent<CurrentUserChangedEventArgs> { }
}
