using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения строки соединения.
    /// </summary>
    public class ConnectionStringChangedEvent : CompositePresentationEvent<EventArgs> { }
}
