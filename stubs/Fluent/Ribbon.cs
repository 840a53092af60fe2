// Stand-in for the Fluent ribbon (not served here): the window, the ribbon and its tabs as plain WPF
// controls holding what Fb2Library puts in and reads back; nothing is laid out as a ribbon.
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Fluent
{
	/// <summary>
	/// Ribbon only stores tabs, groups, selected tab, minimized flag and menu; unlike Fluent,
	/// setting SelectedTabItem or IsMinimized switches or collapses nothing by itself.
	/// </summary>
	public class RibbonWindow : Window
	{
	}

	public class Ribbon : Control
	{
		public static readonly DependencyProperty SelectedTabItemProperty = DependencyProperty.Register("SelectedTabItem", typeof(RibbonTabItem), typeof(Ribbon), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register("IsMinimized", typeof(bool), typeof(Ribbon), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
		public static readonly DependencyProperty MenuProperty = DependencyProperty.Register("Menu", typeof(UIElement), typeof(Ribbon), new PropertyMetadata(null));

		private static readonly RibbonLocalization localization = new RibbonLocalization();

		public Ribbon()
		{
			Tabs = new ObservableCollection<RibbonTabItem>();
			ContextualGroups = new ObservableCollection<RibbonContextualTabGroup>();
		}

		public static RibbonLocalization Localization
		{
			get { return localization; }
		}

		public ObservableCollection<RibbonTabItem> Tabs { get; }
		public ObservableCollection<RibbonContextualTabGroup> ContextualGroups { get; }

		public RibbonTabItem SelectedTabItem
		{
			get { return (RibbonTabItem)GetValue(SelectedTabItemProperty); }
			set { SetValue(SelectedTabItemProperty, value); }
		}

		public bool IsMinimized
		{
			get { return (bool)GetValue(IsMinimizedProperty); }
			set { SetValue(IsMinimizedProperty, value); }
		}

		public UIElement Menu
		{
			get { return (UIElement)GetValue(MenuProperty); }
			set { SetValue(MenuProperty, value); }
		}
	}

	public class RibbonLocalization
	{
		/// <summary>
		/// Setting Culture changes no ribbon text here, unlike Fluent, which loads its localized
		/// strings from it.
		/// </summary>
		public CultureInfo Culture { get; set; }
	}

	[ContentProperty("Items")]
	public class RibbonContextualTabGroup : Control
	{
		public RibbonContextualTabGroup()
		{
			Items = new ObservableCollection<RibbonTabItem>();
		}

		public ObservableCollection<RibbonTabItem> Items { get; }
	}

	public class RibbonTabItem : TabItem
	{
	}

	public class RibbonGroupBox : ItemsControl
	{
	}

	public class Backstage : ContentControl
	{
	}

	public class BackstageTabControl : TabControl
	{
	}

	public class BackstageTabItem : TabItem
	{
	}

	public class SeparatorTabItem : TabItem
	{
	}
}
