/*
 * HRESULT codes use long as the underlying type because values such as 0x80070057 exceed the int
 * range.
 */
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;

namespace Fb2Library.Dialogs.Interop
{
	#region Private HRESULT enum

	internal enum HRESULT : long
	{
		S_FALSE = 0x0001,
		S_OK = 0x0000,
		E_INVALIDARG = 0x80070057,
		E_OUTOFMEMORY = 0x8007000E,
		ERROR_CANCELLED = 0x800704C7,
	}

	#endregion
}
