/*
 * Settings for one configured database: its id, its file name and its mount point.
 */
namespace Fb2Library.Config
{
	public interface IDatabaseSettingsElement
	{
		string Id { get; set; }

		string FileName { get; set; }

		string MountPoint { get; set; }
	}
}
