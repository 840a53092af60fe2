using System.Windows.Input;

namespace Fb2Library
{
	/// <summary>
	/// The contract under which the library browser imports the command that adds a collection folder.
	/// </summary>
	public interface NewCollectionFolderCommandContract : ICommand
	{
	}

	/// <summary>
	/// The contract under which the library browser imports the command that adds a smart collection.
	/// </summary>
	public interface NewSmartCollectionCommandContract : ICommand
	{
	}
}
