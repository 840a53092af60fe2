using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Событие публикуется после изменения ориентации экрана.
    /// </summary>
    public class ScreenOrientationChangedEvent : CompositePresentationEvent<ScreenOrientationChangedEventArgs> { }
}
