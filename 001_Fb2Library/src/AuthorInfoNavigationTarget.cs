using System;

using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;

public sealed class AuthorInfoNavigationTarget : NavigationTarget
{
    private readonly AuthorInfoDataAdapter authorInfo;

    /// <summary>
    /// The public overload wraps the entity in an adapter, so callers outside the assembly never
    /// touch AuthorInfoDataAdapter.
    /// </summary>
    public AuthorInfoNavigationTarget(Uri uri, Author author)
        : base(uri)
    {
        if (author == null)
            throw new ArgumentNullException(StringTable.ejy(2004158512));

        authorInfo = new AuthorInfoAdapter(author);
    }

    /// <summary>
    /// The internal overload takes an adapter that already exists and reuses it as is.
    /// </summary>
    internal AuthorInfoNavigationTarget(Uri uri, AuthorInfoDataAdapter authorInfo)
        : base(uri)
    {
        if (authorInfo == null)
            throw new ArgumentNullException(StringTable.ejy(2004195264));

        this.authorInfo = authorInfo;
    }

    internal AuthorInfoDataAdapter AuthorInfo
    {
        get { return authorInfo; }
    }
}
