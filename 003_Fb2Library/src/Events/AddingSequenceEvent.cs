using Fb2Library.EventBroker;

namespace Fb2Library.Events {
    /// <summary>
    /// Публикуется перед добавлением новой серии в базу данных.
    /// </summary>
    public class AddingSequenceEvent : CompositePresentationEvent<SequenceAddedEventArgs> { }

    /// <summary>
    /// Публикуется после добавления новой серии в базу данных.
    /// </summary>
    public class SequenceAddedEvent : CompositePresentationEvent<SequenceAddedEventArgs> { }
}
