// Stand-in for the Fluent ribbon's controls (not served here): each derives from its WPF namesake
// and adds only the members Fb2Library sets.
using System.Windows;
using System.Windows.Controls;

namespace Fluent
{
	public class Button : System.Windows.Controls.Button
	{
		public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(Button), new PropertyMetadata(null));
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(object), typeof(Button), new PropertyMetadata(null));

		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public object Icon
		{
			get { return GetValue(IconProperty); }
			set { SetValue(IconProperty, value); }
		}
	}

	public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
	{
	}

	public class ComboBox : System.Windows.Controls.ComboBox
	{
	}

	public class DropDownButton : ItemsControl
	{
	}

	public class MenuItem : System.Windows.Controls.MenuItem
	{
	}

	public class ContextMenu : System.Windows.Controls.ContextMenu
	{
	}

	public class InRibbonGallery : ListBox
	{
	}

	public static class KeyTip
	{
		public static readonly DependencyProperty KeysProperty = DependencyProperty.RegisterAttached("Keys", typeof(string), typeof(KeyTip), new PropertyMetadata(null));

		public static void SetKeys(DependencyObject element, string value)
		{
			element.SetValue(KeysProperty, value);
		}
	}

	public enum DismissPopupMode
	{
		Always
	}

	/// <summary>
	/// No ribbon popups are opened by the stand-in, so there is nothing to dismiss.
	/// </summary>
	public static class PopupService
	{
		public static void RaiseDismissPopupEventAsync(object sender, DismissPopupMode mode)
		{
		}
	}
}
