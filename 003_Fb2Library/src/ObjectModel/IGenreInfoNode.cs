namespace Fb2Library.ObjectModel
{
    /// <summary>
    /// A genre code and how far (in per cent) the book matches it.
    /// </summary>
    public interface IGenreInfoNode
    {
        string Genre { get; }
        int? Match { get; }
    }
}
