using System;
using System.Runtime.InteropServices;

namespace Fb2Library.Utils
{
	/// <summary>
	/// The lists of the shell's application document lists object (APPDOCLISTTYPE).
	/// </summary>
	internal enum DocumentListOption
	{
		Recent = 0,
		Frequent = 1
	}

	/// <summary>
	/// The shell's recent and frequent document lists of this application (Windows 7 and later).
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("3c594f9f-9f30-47a1-979a-c9e83d3d0a06")]
	internal interface IApplicationDocumentLists
	{
		void SetAppID([MarshalAs(UnmanagedType.LPWStr)] string pszAppID);

		void GetList(DocumentListOption listType, uint cItemsDesired, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppv);
	}

	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("92CA9DCD-5622-4bba-A805-5E9F541BD8C9")]
	internal interface IObjectArray
	{
		void GetCount(out uint cObjects);

		void GetAt(uint iIndex, ref Guid riid, [MarshalAs(UnmanagedType.Interface)] out object ppvObject);
	}

	/// <summary>
	/// The shell's coclass of <see cref="IApplicationDocumentLists"/>.
	/// </summary>
	[ComImport]
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("86bec222-30f2-47e0-9f25-60d11cd75c28")]
	internal class CApplicationDocumentLists
	{
	}
}
