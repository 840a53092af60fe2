using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения состояния сети.
    /// </summary>
    public class NetworkStatusChangedEvent : CompositePresentationEvent<NetworkStatusChangedEventArgs> { }
}
