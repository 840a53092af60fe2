using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется, когда приложение запущено и готово к работе.
    /// </summary>
    public class ApplicationReadyEvent : CompositePresentationEvent<EventArgs> { }
}
