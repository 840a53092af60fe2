/*
 * Selects whether binary data is kept as blobs or as file streams.
 */
namespace Fb2Library.SqlServer.ConnectionProvider
{
	public enum BlobStorageMode
	{
		Blob = 0,
		FileStream = 1,
	}
}
