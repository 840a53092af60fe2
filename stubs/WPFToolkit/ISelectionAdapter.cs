// Replacement for the WPF toolkit's ISelectionAdapter (not served here): the drop-down selection an
// AutoCompleteBox talks to, with Commit and Cancel as TokenizingBox handles them.
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
	public interface ISelectionAdapter
	{
		object SelectedItem { get; set; }

		event SelectionChangedEventHandler SelectionChanged;
		event RoutedEventHandler Commit;
		event RoutedEventHandler Cancel;

		void HandleKeyDown(KeyEventArgs e);
	}

	/// <summary>
	/// Adapter over a Selector template part: Return commits the selected item, Escape cancels.
	/// </summary>
	internal class SelectorSelectionAdapter : ISelectionAdapter
	{
		private readonly Selector selector;

		public SelectorSelectionAdapter(Selector selector)
		{
			this.selector = selector;
			selector.SelectionChanged += (sender, e) =>
			{
				if (SelectionChanged != null)
				{
					SelectionChanged(sender, e);
				}
			};
			selector.MouseLeftButtonUp += (sender, e) => OnCommit();
		}

		public event SelectionChangedEventHandler SelectionChanged;
		public event RoutedEventHandler Commit;
		public event RoutedEventHandler Cancel;

		public object SelectedItem
		{
			get { return selector.SelectedItem; }
			set { selector.SelectedItem = value; }
		}

		public void HandleKeyDown(KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					OnCommit();
					e.Handled = true;
					break;
				case Key.Escape:
					if (Cancel != null)
					{
						Cancel(this, new RoutedEventArgs());
					}
					e.Handled = true;
					break;
				case Key.Up:
					selector.SelectedIndex = selector.SelectedIndex > 0 ? selector.SelectedIndex - 1 : selector.Items.Count - 1;
					e.Handled = true;
					break;
				case Key.Down:
					selector.SelectedIndex = selector.SelectedIndex < selector.Items.Count - 1 ? selector.SelectedIndex + 1 : 0;
					e.Handled = true;
					break;
			}
		}

		private void OnCommit()
		{
			if (Commit != null)
			{
				Commit(this, new RoutedEventArgs());
			}
		}
	}
}
