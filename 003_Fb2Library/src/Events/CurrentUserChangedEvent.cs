using System.ComponentModel;
using Fb2Library.EventBroker;
using Fb2Library.ObjectModel.Configuration;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется перед изменением текущего пользователя.
    /// </summary>
    public class CurrentUserChangingEvent : CompositePresentationEvent<CancelEventArgs> { }

    /// <summary>
    /// Событие публикуется после изменения текущего пользователя.
    /// </summary>
    public class CurrentUserChangedEvent : CompositePresentationEvent<CurrentUserChangedEventArgs> { }
}
