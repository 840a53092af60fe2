using System;
using Fb2Library.Entities;
using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Данный класс содержит информацию о событии <see cref="SequenceAddedEvent"/>.
    /// </summary>
    public class SequenceAddedEventArgs : EventArgs {
        private readonly SequenceInfo sequence;

        public SequenceAddedEventArgs(SequenceInfo sequence) {
            this.sequence = sequence;
        }

        public SequenceInfo Sequence {
            get { return sequence; }
        }
    }

    /// <summary>
    /// Публикуется перед добавлением новой серии в базу данных.
    /// </summary>
    public class AddingSequenceEvent : CompositePresentationEvent<SequenceAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления новой серии в базу данных.
    /// </summary>
    public class SequenceAddedEvent : CompositePresentationEvent<SequenceAddedEventArgs> { }
}
