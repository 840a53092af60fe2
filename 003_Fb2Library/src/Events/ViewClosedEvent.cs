using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется перед закрытием представления.
    /// </summary>
    public class ViewClosingEvent : CompositePresentationEvent<ViewClosingEventArgs> { }

    /// <summary>
    /// Событие публикуется после закрытия представления.
    /// </summary>
    public class ViewClosedEvent : CompositePresentationEvent<ViewClosedEventArgs> { }
}
