using System.ComponentModel;
using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ViewClosingEvent"/>.
    /// </summary>
    public class ViewClosingEventArgs : CancelEventArgs {
        private readonly Uri viewUri;

        public ViewClosingEventArgs(Uri viewUri) {
            this.viewUri = viewUri;
        }

        public Uri ViewUri {
            get { return viewUri; }
        }
    }

    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="ViewClosedEvent"/>.
    /// </summary>
    public class ViewClosedEventArgs : EventArgs {
        private readonly Uri viewUri;

        public ViewClosedEventArgs(Uri viewUri) {
            this.viewUri = viewUri;
        }

        public Uri ViewUri {
            get { return viewUri; }
        }
    }

    /// <summary>
    /// Событие публикуется перед закрытием представления.
    /// </summary>
    public class ViewClosingEvent : CompositePresentationEvent<ViewClosingEventArgs> { }

    /// <summary>
    /// Событие публикуется после закрытия представления.
    /// </summary>
    public class ViewClosedEvent : CompositePresentationEvent<ViewClosedEventArgs> { }
}
