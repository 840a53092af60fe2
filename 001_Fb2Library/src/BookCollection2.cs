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
    private int emc;
    /// <summary>
    /// Backing field for BookId.
    /// </summary>
    private int emd;
    /// <summary>
    /// Backing field for UserId.
    /// </summary>
    private int eme;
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
            return emc;
        }
        // No check is made here; any integer is stored and no change notification is raised.
        set
        {
            emc = value;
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
            return emd;
        }
        set
        {
            emd = value;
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
            return eme;
        }
        set
        {
            eme = value;
        }
    }
    #endregion
}
