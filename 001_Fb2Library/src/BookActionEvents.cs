using Fb2Library.EventBroker;

/// <summary>
/// What happened to the books a <see cref="BookActionEventArgs"/> names.
/// </summary>
internal enum ChangeKind
{
    Update,
    RemovedFromCollection,
    /// <summary>
    /// The name BookCollectionViewModel awaits a removal from the collection under.
    /// </summary>
    BooksRemoved = RemovedFromCollection
}

/// <summary>
/// Published when books were added to or removed from a collection.
/// </summary>
internal sealed class CollectionChangedEvent : CompositePresentationEvent<BookActionEventArgs> { }

/// <summary>
/// Published when books were marked (read, to read, favourite) or unmarked.
/// </summary>
internal sealed class BookMarkChanged : CompositePresentationEvent<BookActionEventArgs> { }
