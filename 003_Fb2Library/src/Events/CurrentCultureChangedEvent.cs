using System.Globalization;
using System;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="CurrentCultureChangedEvent"/>.
    /// </summary>
    public class CurrentCultureChangedEventArgs : EventArgs {
        private readonly CultureInfo culture;

        public CurrentCultureChangedEventArgs(CultureInfo culture) {
            this.culture = culture;
        }

        public CultureInfo Culture {
            get { return culture; }
        }
    }

    /// <summary>
    /// Данное событие публикуется после изменения текущей культуры и языковых установок.
    /// </summary>
    public class CurrentCultureChangedEvent : CompositePresentationEvent<CurrentCultureChangedEventArgs> { }
}
