using BLToolkit.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

/// <summary>
/// Base class for BookCollection commands
/// </summary
internal abstract class BookBatchCommand : Fb2Library.Commands.LibraryCommand
{
	#region Fields
	
	/// <summary>
	/// Connection provider
	/// </summary
	private readonly Fb2Library.Providers.IConnectionProvider connectionProvider;
	
	/// <summary>
	/// User info provider
	/// </summary
	private readonly Fb2Library.Providers.IUserInfoProvider userInfoProvider;
	
	#endregion
	
	#region ctor
	
	protected BookBatchCommand([System.ComponentModel.Localizable(false)] string text, Fb2Library.Providers.IConnectionProvider connectionProvider, Fb2Library.Providers.IUserInfoProvider userInfoProvider) :
			base(text, typeof(Fb2Library.BookListControl))
	{
		this.connectionProvider = connectionProvider;
		this.userInfoProvider = userInfoProvider;
	}
	#endregion
	
	/// <summary>
	/// Get ID of the current user.
	/// </summary
	protected int UserId
	{
		get
		{
			return this.userInfoProvider.CurrentUserId;
		}
	}
	
	/// <summary>
	/// Executes the command for each selected book
	/// </summary
	protected override void OnExecute(object parameter)
	{
		System.Collections.ICollection selectedItems = parameter as System.Collections.ICollection;
		// A null, non-collection or empty parameter does nothing, and no database session is
		// opened.
		if (((selectedItems != null) && (selectedItems.Count > 0)))
		{
			System.Collections.Generic.List<Fb2Library.Entities.BookInfo> bookIds = new System.Collections.Generic.List<Fb2Library.Entities.BookInfo>(selectedItems.Count);
			// Items that are not BookInfo are skipped, so the collection may hold mixed types.
			bookIds.AddRange(selectedItems.OfType<Fb2Library.Entities.BookInfo>());
			if (bookIds.Count > 0)
			{
				// One DbManager serves every selected book, so all ProcessBook calls share a
				// single session; it is disposed even if one of them throws.
				using (BLToolkit.Data.DbManager dbManager = new BLToolkit.Data.DbManager(this.connectionProvider.DataProvider, this.connectionProvider.ConnectionString))
				{
					for (int i = 0; i < bookIds.Count; i++)
					{
						Fb2Library.Entities.BookInfo book = bookIds[i];
						this.ProcessBook(dbManager, book);
					}
				}
			}
		}
	}
	
	#region Command Methods
	
	/// <summary>
	/// Gets value indicating whether specified command can be executed
	/// </summary
	protected override bool OnCanExecute(object parameter)
	{
		System.Collections.ICollection selectedItems = parameter as System.Collections.ICollection;
		if (((selectedItems != null) && (selectedItems.Count > 0)))
		{
			// Even with a selection, the command runs only for an authorized user.
			return this.userInfoProvider.IsAuthorized;
		}
		return false;
	}
	
	#endregion
	
	#region Abstract Methods
	
	/// <summary>
	/// When overriden specifies action with book.
	/// </summary
	protected abstract void ProcessBook(BLToolkit.Data.DbManager dbManager, Fb2Library.Entities.BookInfo book);

	#endregion
}
