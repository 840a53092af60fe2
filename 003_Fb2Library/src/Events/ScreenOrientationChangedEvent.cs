using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Vertical and Horizontal are the names the main window uses for Portrait and Landscape.
    /// </summary>
    public enum ScreenOrientation {
        Landscape,
        Portrait,
        Horizontal = Landscape,
        Vertical = Portrait
    }

    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ScreenOrientationChangedEvent"/>.
    /// </summary>
    public class ScreenOrientationChangedEventArgs : EventArgs {
        private readonly ScreenOrientation orientation;

        public ScreenOrientationChangedEventArgs(ScreenOrientation orientation) {
            this.orientation = orientation;
        }

        public ScreenOrientation Orientation {
            get { return orientation; }
        }
    }

    /// <summary>
    /// Событие публикуется после изменения ориентации экрана.
    /// </summary>
    public class ScreenOrientationChangedEvent : CompositePresentationEvent<ScreenOrientationChangedEventArgs> { }
}
