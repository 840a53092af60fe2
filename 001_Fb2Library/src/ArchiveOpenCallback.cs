/*
 * Lets a 7-Zip archive open while ignoring every progress report.
 */
using System;
using VirtualFileSystem.SevenZip;

internal sealed class ArchiveOpenCallback : IArchiveOpenCallback
{
	public void SetTotal(IntPtr files, IntPtr bytes) { }

	public void SetCompleted(IntPtr files, IntPtr bytes) { }
}
