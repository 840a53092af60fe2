using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения состояния каталога поиска.
    /// </summary>
    public class SearchCatalogStatusChangedEvent : CompositePresentationEvent<EventArgs> { }
}
