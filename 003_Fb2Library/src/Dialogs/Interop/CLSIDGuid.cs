/*
 * Named COM class identifiers for file dialogs, the known folder manager and a progress dialog.
 * They are internal constant strings, so attribute arguments in this assembly can use them.
 */
namespace Fb2Library.Dialogs.Interop
{
	#region Private CLSID Guids class

	// This class stores all of the CLSID's.
	internal static class CLSIDGuid
	{
		internal const string FileOpenDialog = "DC1C5A9C-E88A-4dde-A5A1-60F82A20AEF7";
		internal const string FileSaveDialog = "C0B4E2F3-BA21-4773-8DBA-335EC946EB8B";
		internal const string KnownFolderManager = "4df0c730-df9d-4ae3-9153-aa6b82e9795a";
		internal const string ProgressDialog = "F8383852-FCD3-11d1-A6B9-006097DF5BD4";
	}

	#endregion
}
