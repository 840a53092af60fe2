/*
 * Bit flags for task dialog buttons that combine with the | operator, for example OK | Cancel
 * gives 0x0003. Ok is an alias of OK.
 */
using System;

namespace Fb2Library.Dialogs
{
	[Flags]
	public enum TaskDialogButtons
	{
		None = 0,
		OK = 0x0001,
		Cancel = 0x0002,
		Yes = 0x0004,
		No = 0x0008,
		Retry = 0x0010,
		Close = 0x0020,
		Abort = 0x0040,
		Continue = 0x0080,
		Delete = 0x0100,
		Quit = 0x0200,
		Refresh = 0x0400,
		TryAgain = 0x0800,
		Ok = OK,
	}
}
