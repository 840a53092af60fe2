namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// The cover image of a book, with the type and name it is stored under.
    /// </summary>
    public interface ICoverpage
    {
        byte[] Content { get; }
        string ContentType { get; }
        string FileName { get; }
    }
}
