/*
 * A navigation target that carries one author, genre or sequence, chosen by the constructor that
 * was called. Each constructor rejects a null entity, and the two fields it does not set stay
 * null. A reader tells the kind apart by which of Author, Genre or BookSerie is non-null.
 */
using System;

using Fb2Library;
using Fb2Library.Entities;

public sealed class NavigationEntity : NavigationTarget
{
    private readonly Author author;
    private readonly GenreInfo genre;
    private readonly Fb2Library.Entities.SequenceInfo sequence;

    public NavigationEntity(Uri uri, Author author)
        : base(uri)
    {
        if (author == null)
            throw new ArgumentNullException(StringTable.ejy(2004158512));

        this.author = author;
    }

    public NavigationEntity(Uri uri, GenreInfo genre)
        : base(uri)
    {
        if (genre == null)
            throw new ArgumentNullException(StringTable.ejy(2004158469));

        this.genre = genre;
    }

    public NavigationEntity(Uri uri, Fb2Library.Entities.SequenceInfo sequence)
        : base(uri)
    {
        if (sequence == null)
            throw new ArgumentNullException(StringTable.ejy(2004158473));

        this.sequence = sequence;
    }

    public Author Author
    {
        get { return author; }
    }

    public GenreInfo Genre
    {
        get { return genre; }
    }

    public Fb2Library.Entities.SequenceInfo BookSerie
    {
        get { return sequence; }
    }
}
