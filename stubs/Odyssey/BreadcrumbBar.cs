// Stand-in for Odyssey's BreadcrumbBar (not served here): a plain Control holding the Path that
// Fb2Library binds.
using System.Windows;
using System.Windows.Controls;

namespace Odyssey.Controls
{
	public class BreadcrumbBar : Control
	{
		public static readonly DependencyProperty PathProperty = DependencyProperty.Register("Path", typeof(string), typeof(BreadcrumbBar), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public string Path
		{
			get { return (string)GetValue(PathProperty); }
			set { SetValue(PathProperty, value); }
		}
	}
}
