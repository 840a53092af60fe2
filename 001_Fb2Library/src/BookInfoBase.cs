/// <summary>
/// Base of the objects that show a book's metadata; each subclass reads it from its own source.
/// </summary>
internal abstract class BookInfoBase
{
}
