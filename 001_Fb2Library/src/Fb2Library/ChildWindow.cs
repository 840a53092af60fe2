using System;
using System.Windows;
using System.Windows.Controls;

namespace Fb2Library
{
	/// <summary>
	/// A dialog shown inside its page (the page adds it to its own layout, as the authors page does with the
	/// merge window): hidden until Show, hidden again once DialogResult is set or Close is called, which raises
	/// Closed.
	/// </summary>
	public class ChildWindow : ContentControl
	{
		public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(ChildWindow), new FrameworkPropertyMetadata(null));

		public static readonly DependencyProperty IsModalProperty = DependencyProperty.Register("IsModal", typeof(bool), typeof(ChildWindow), new FrameworkPropertyMetadata(false));

		private bool? dialogResult;

		public ChildWindow()
		{
			Visibility = Visibility.Collapsed;
		}

		public event EventHandler Closed;

		public string Caption
		{
			get { return (string)GetValue(CaptionProperty); }
			set { SetValue(CaptionProperty, value); }
		}

		/// <summary>
		/// A modal child window covers the page it is shown in, so the page takes no input until it closes.
		/// </summary>
		public bool IsModal
		{
			get { return (bool)GetValue(IsModalProperty); }
			set { SetValue(IsModalProperty, value); }
		}

		public bool? DialogResult
		{
			get { return dialogResult; }
			set
			{
				dialogResult = value;
				Close();
			}
		}

		/// <summary>
		/// Shows the window; a modal one spans every row and column of the grid it stands in.
		/// </summary>
		public void Show()
		{
			if (IsModal)
			{
				Grid.SetRowSpan(this, int.MaxValue);
				Grid.SetColumnSpan(this, int.MaxValue);
			}
			dialogResult = null;
			Visibility = Visibility.Visible;
			Focus();
		}

		public void Close()
		{
			if (Visibility == Visibility.Visible)
			{
				Visibility = Visibility.Collapsed;
				OnClosed(EventArgs.Empty);
			}
		}

		protected virtual void OnClosed(EventArgs e)
		{
			EventHandler handler = Closed;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
