using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после завершения импорта.
    /// </summary>
    public class ImportCompletedEvent : CompositePresentationEvent<ImportCompletedEventArgs> { }
}
