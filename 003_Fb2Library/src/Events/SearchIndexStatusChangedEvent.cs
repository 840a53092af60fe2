using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения состояния поискового индекса.
    /// </summary>
    public class SearchIndexStatusChangedEvent : CompositePresentationEvent<EventArgs> { }
}
