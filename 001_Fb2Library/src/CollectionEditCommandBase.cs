/*
 * Gates the collection-editing commands: they can run only when the database is writable and the
 * current user is both authorized and allowed to edit.
 */
using System.ComponentModel.Composition;
using Fb2Library.Commands;
using Fb2Library.Providers;

internal abstract class CollectionEditCommandBase : LibraryCommand
{
    private IDatabaseInfoProvider _databaseInfoProvider;
    private IUserInfoProvider _userInfoProvider;

    [Import(typeof(IDatabaseInfoProvider))]
    protected IDatabaseInfoProvider DatabaseInfoProvider
    {
        set { _databaseInfoProvider = value; }
    }

    [Import(typeof(IUserInfoProvider))]
    protected IUserInfoProvider UserInfoProvider
    {
        set { _userInfoProvider = value; }
    }

    protected override bool OnCanExecute(object parameter)
    {
        // The read-only check comes first, so user rights are never queried for a read-only
        // database.
        if (_databaseInfoProvider.IsReadOnly)
        {
            return false;
        }

        return _userInfoProvider.IsAuthorized && _userInfoProvider.CanEdit;
    }
}
