using Fb2Library.Commands;
using Fb2Library.Providers;
using Fb2Library.Entities;
using BLToolkit.Data.Linq;
using BLToolkit.Data;
using System.ComponentModel;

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
}
