using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данное событие публикуется после изменения текущей культуры и языковых установок.
    /// </summary>
    public class CurrentCultureChangedEvent : CompositePresentationEvent<CurrentCultureChangedEventArgs> { }
}
