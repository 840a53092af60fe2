using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после завершения навигации.
    /// </summary>
    public class NavigatedEvent : CompositePresentationEvent<NavigatedEventArgs> { }
}
