using System;

namespace Fb2Library.Services
{
	/// <summary>
	/// A listener that has dealt with the change sets IsCompleted; the temp file then takes a new
	/// snapshot of itself.
	/// </summary>
	public class FileChangedEventArgs : EventArgs
	{
		public bool IsCompleted { get; set; }
	}
}
