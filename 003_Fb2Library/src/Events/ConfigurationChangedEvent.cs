using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения конфигурации приложения.
    /// </summary>
    public class ConfigurationChangedEvent : CompositePresentationEvent<ConfigurationChangedEventArgs> { }
}
