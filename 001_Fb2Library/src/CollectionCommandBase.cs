using Fb2Library;
using Fb2Library.Commands;
using Fb2Library.Providers;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using BLToolkit.Data;
using System;
using System.ComponentModel;
using System.Linq;

/// <summary
/// Base class for commands that require database information
/// </summary>
internal abstract class CollectionCommandBase : Fb2Library.Commands.LibraryCommand
{
	#region Fields
	
	/// <summary>
	/// Database info provider
	/// </summary
	private readonly Fb2Library.Providers.IDatabaseInfoProvider databaseInfoProvider;
	
	#endregion
	
	#region ctor
	[System.ComponentModel.Localizable(false)]
	protected CollectionCommandBase(string text, Fb2Library.Providers.IDatabaseInfoProvider databaseInfoProvider) :
			base(text, typeof(Fb2Library.LibraryBrowser))
	{
		this.databaseInfoProvider = databaseInfoProvider;
	}
	#endregion
	
	#region Command Methods
	
	/// <summary>
	/// Gets value indicating whether command can be executed.
	/// </summary>
	protected override bool OnCanExecute(object parameter)
	{
		// The command is available only when the schema is known and has a collection table.
		Fb2Library.Providers.SchemaVersion schema = this.databaseInfoProvider.SchemaVersion;
		if ((schema != null))
		{
			if (schema.HasCollectionTable)
			{
				if ((parameter is CollectionsFolderViewModel || parameter is Fb2Library.BookCollectionFolderViewModel))
				{
					// The collections folder and collection folders qualify, but a single
					// collection view model is excluded even if it also matches one of those
					// types.
					return !(parameter is Fb2Library.BookCollectionViewModel);
				}
			}
		}
		return false;
	}
	#endregion

	#region Collection rows

	/// <summary>
	/// Writes the collection as the last child of its parent (the hidden row of type -1 when the
	/// collection is a top-level one) in the nested-set numbering, and returns its id.
	/// </summary>
	protected static int InsertCollection(DbManager db, int? parentId, BookCollectionTable collection)
	{
		using (var transaction = db.BeginTransaction())
		{
			BookCollectionTable parent = parentId != null
				? db.GetTable<BookCollectionTable>().FirstOrDefault(c => c.CollectionId == parentId.Value)
				: db.GetTable<BookCollectionTable>().FirstOrDefault(c => c.Type == -1);
			int left;
			if (parent != null)
			{
				// The parent and every node to its right make room for the new pair of numbers.
				left = parent.Right;
				db.GetTable<BookCollectionTable>().Where(c => c.Right >= left).Set(c => c.Right, c => c.Right + 2).Update();
				db.GetTable<BookCollectionTable>().Where(c => c.Left > left).Set(c => c.Left, c => c.Left + 2).Update();
			}
			else
			{
				left = (db.GetTable<BookCollectionTable>().Max(c => (int?)c.Right) ?? 0) + 1;
			}
			int id = Convert.ToInt32(db.GetTable<BookCollectionTable>().InsertWithIdentity(() => new BookCollectionTable
			{
				ParentId = parentId,
				Name = collection.Name,
				Type = collection.Type,
				Filter = collection.Filter,
				Left = left,
				Right = left + 1,
				UId = Guid.NewGuid(),
				Limit = collection.Limit,
				MaxCount = collection.MaxCount
			}));
			transaction.Commit();
			return id;
		}
	}

	/// <summary>
	/// Deletes the collection with the collections nested in it and their books' links, then
	/// closes the gap in the numbering.
	/// </summary>
	protected static void DeleteCollecionById(DbManager db, int collectionId)
	{
		using (var transaction = db.BeginTransaction())
		{
			BookCollectionTable collection = db.GetTable<BookCollectionTable>().First(c => c.CollectionId == collectionId);
			int left = collection.Left;
			int right = collection.Right;
			int width = right - left + 1;
			IQueryable<BookCollectionTable> subtree = db.GetTable<BookCollectionTable>().Where(c => c.CollectionId == collectionId || (c.Left > left && c.Right < right));
			db.GetTable<BookCollection2>().Where(bc => subtree.Select(c => c.CollectionId).Contains(bc.CollectionId)).Delete();
			subtree.Delete();
			db.GetTable<BookCollectionTable>().Where(c => c.Left > right).Set(c => c.Left, c => c.Left - width).Update();
			db.GetTable<BookCollectionTable>().Where(c => c.Right > right).Set(c => c.Right, c => c.Right - width).Update();
			transaction.Commit();
		}
	}

	#endregion
}
