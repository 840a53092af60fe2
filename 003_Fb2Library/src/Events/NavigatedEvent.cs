using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="NavigatedEvent"/>.
    /// </summary>
    public class NavigatedEventArgs : EventArgs {
        private readonly object page;

        public NavigatedEventArgs(object page) {
            this.page = page;
        }

        /// <summary>
        /// The page the main frame navigated to.
        /// </summary>
        public object Page {
            get { return page; }
        }
    }

    /// <summary>
    /// Событие публикуется после завершения навигации.
    /// </summary>
    public class NavigatedEvent : CompositePresentationEvent<NavigatedEventArgs> { }
}
