using System;

using Fb2Library;
using Fb2Library.Entities;
using Fb2Library.ObjectModel;

public sealed class AuthorInfoNavigationTarget : NavigationTarget
{
    private readonly rh authorInfo;

    /// <summary>
    /// The public overload wraps the entity in an adapter, so callers outside the assembly never
    /// touch rh.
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
    internal AuthorInfoNavigationTarget(Uri uri, rh authorInfo)
        : base(uri)
    {
        if (authorInfo == null)
            throw new ArgumentNullException(StringTable.ejy(2004195264));

        this.authorInfo = authorInfo;
    }

    internal rh AuthorInfo
    {
        get { return authorInfo; }
    }
}
