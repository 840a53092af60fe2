using System.Data.Linq.Mapping;

/// <summary>
/// Row of the BOOK_COLLECTION table, linking one book and one user to a collection by their integer
/// ids.
/// </summary>
[Table(Name = "BOOK_COLLECTION")]
internal sealed class BookCollection2
{
    #region Fields
    /// <summary>
    /// Backing field for CollectionId.
    /// </summary>
    private int collectionId;
    /// <summary>
    /// Backing field for BookId.
    /// </summary>
    private int bookId;
    /// <summary>
    /// Backing field for UserId.
    /// </summary>
    private int userId;
    #endregion

    #region Properties

    /// <summary>
    /// Numeric primary key of the collection in the database
    /// </summary>
    [Column(Name = "COLLECTIONID")]
    public int CollectionId
    {
        get
        {
            return collectionId;
        }
        // No check is made here; any integer is stored and no change notification is raised.
        set
        {
            collectionId = value;
        }
    }

    /// <summary>
    /// Foreign key that references a BOOK entity
    /// </summary>
    [Column(Name = "BOOKID")]
    public int BookId
    {
        get
        {
            return bookId;
        }
        set
        {
            bookId = value;
        }
    }

    /// <summary>
    /// Foreign key that references a USER entity
    /// </summary>
    [Column(Name = "USERID")]
    public int UserId
    {
        get
        {
            return userId;
        }
        set
        {
            userId = value;
        }
    }
    #endregion
}
