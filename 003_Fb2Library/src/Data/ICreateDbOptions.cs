/*
 * Read-only options for creating a database, including an integer work mode.
 */
namespace Fb2Library.Data
{
	public interface ICreateDbOptions
	{
		string MountPoint { get; }

		string NamingPattern { get; }

		int WorkMode { get; }

		string DatabaseId { get; }
	}
}
