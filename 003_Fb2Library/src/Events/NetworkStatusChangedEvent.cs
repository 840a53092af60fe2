using System;
using Fb2Library.EventBroker;
using Fb2Library.Providers;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="NetworkStatusChangedEvent"/>.
    /// </summary>
    public class NetworkStatusChangedEventArgs : EventArgs {
        private readonly NetworkStatus networkStatus;

        public NetworkStatusChangedEventArgs(NetworkStatus networkStatus) {
            this.networkStatus = networkStatus;
        }

        public NetworkStatus NetworkStatus {
            get { return networkStatus; }
        }
    }

    /// <summary>
    /// Событие публикуется после изменения состояния сети.
    /// </summary>
    public class NetworkStatusChangedEvent : CompositePresentationEvent<NetworkStatusChangedEventArgs> { }
}
