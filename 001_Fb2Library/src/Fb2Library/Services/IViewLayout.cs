using System.Windows;

namespace Fb2Library.Services
{
	/// <summary>
	/// The layout of one view: the named controls whose state is saved and applied.
	/// </summary>
	public interface IViewLayout
	{
		void RegisterControl<T>(T control) where T : FrameworkElement;
	}
}
