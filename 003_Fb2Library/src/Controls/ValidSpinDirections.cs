using System;

namespace Fb2Library.Controls
{
	/// <summary>
	/// Flags; Increase | Decrease gives 0x3, both directions allowed.
	/// </summary>
	[Flags]
	public enum ValidSpinDirections
	{
		/// <summary>
		///  No spinning allowed.
		/// </summary>
		None = 0,

		/// <summary>
		/// Increase spinning allowed.
		/// </summary>
		Increase = 0x1,

		/// <summary>
		/// Decrease spinning allowed.
		/// </summary>
		Decrease = 0x2
	}
}
