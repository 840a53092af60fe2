using System.Windows;

namespace Fb2Library
{
	/// <summary>
	/// A dialog window shown over its owner (the caller sets Owner): centred on it and kept out of
	/// the task bar.
	/// </summary>
	public class ChildWindow : Window
	{
		public ChildWindow()
		{
			ShowInTaskbar = false;
			WindowStartupLocation = WindowStartupLocation.CenterOwner;
		}
	}
}
