using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данное событие публикуются при закрытии подключения.
    /// </summary>
    public class ClosingConnectionEvent: CompositePresentationEvent<EventArgs> { }
}
