using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ConfigurationChangedEvent"/>.
    /// </summary>
    public class ConfigurationChangedEventArgs : EventArgs {
        private readonly string propertyName;

        public ConfigurationChangedEventArgs(string propertyName) {
            this.propertyName = propertyName;
        }

        /// <summary>
        /// The setting that changed, e.g. "updates.UpdateChannel".
        /// </summary>
        public string PropertyName {
            get { return propertyName; }
        }
    }

    public delegate void ConfigurationChangedEventHandler(object sender, ConfigurationChangedEventArgs e);

    /// <summary>
    /// Событие публикуется после изменения конфигурации приложения.
    /// </summary>
    public class ConfigurationChangedEvent : CompositePresentationEvent<ConfigurationChangedEventArgs> { }
}
