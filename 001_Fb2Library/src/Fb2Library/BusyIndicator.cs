using System.Windows;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// Holds a view and tells, through IsBusy, whether the view is still loading; its template shows
	/// the busy state over the content.
	/// </summary>
	public class BusyIndicator : ContentControl
	{
		public static readonly DependencyProperty IsBusyProperty =
			DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new FrameworkPropertyMetadata(false));

		public bool IsBusy
		{
			get { return (bool)GetValue(IsBusyProperty); }
			set { SetValue(IsBusyProperty, value); }
		}
	}
}
