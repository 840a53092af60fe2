/*
 * Names where a collection comes from: local, online or a file.
 */
namespace Fb2Library.ViewModels
{
	public enum CollectionType
	{
		Local,
		Online,
		FromFile
	}
}
