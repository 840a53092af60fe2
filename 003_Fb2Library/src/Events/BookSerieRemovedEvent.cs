using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="BookSerieRemovedEvent"/>.
    /// </summary>
    public class BookSerieRemovedEventArgs : EventArgs {
        private readonly SequenceInfo sequenceInfo;

        public BookSerieRemovedEventArgs(SequenceInfo sequenceInfo) {
            this.sequenceInfo = sequenceInfo;
        }

        public SequenceInfo SequenceInfo {
            get { return sequenceInfo; }
        }
    }

    /// <summary>
    /// Событие публикуется после удаления серии из базы данных.
    /// </summary>
    public class BookSerieRemovedEvent : CompositePresentationEvent<BookSerieRemovedEventArgs> { }
}
