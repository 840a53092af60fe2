// Stand-in for Odyssey's OutlookBar (not served here): a plain ItemsControl of sections with the
// IsMaximized state Fb2Library toggles and watches.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Odyssey.Controls
{
	public class OutlookBar : ItemsControl
	{
		public static readonly DependencyProperty IsMaximizedProperty = DependencyProperty.Register("IsMaximized", typeof(bool), typeof(OutlookBar), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsMaximizedPropertyChanged));

		public event EventHandler IsMaximizedChanged;

		public bool IsMaximized
		{
			get { return (bool)GetValue(IsMaximizedProperty); }
			set { SetValue(IsMaximizedProperty, value); }
		}

		private static void OnIsMaximizedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			OutlookBar bar = (OutlookBar)d;
			if (bar.IsMaximizedChanged != null)
			{
				bar.IsMaximizedChanged(bar, EventArgs.Empty);
			}
		}
	}

	public class OutlookSection : HeaderedContentControl
	{
	}
}
