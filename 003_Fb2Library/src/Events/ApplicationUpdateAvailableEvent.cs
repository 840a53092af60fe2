using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется при установление наличия новой версии Fb2Library.
    /// </summary>
    public class ApplicationUpdateAvailableEvent : CompositePresentationEvent<ApplicationUpdateAvailableEventArgs> { }
}
