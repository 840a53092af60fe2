// Replacement for the WPF toolkit's AutoCompleteBox (not served here), only as far as TokenizingBox
// and SearchControl need it: typed text goes to Text and SearchText, the "Selector" template part
// is driven through an ISelectionAdapter, and its Commit/Cancel close the drop-down.
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
	[TemplatePart(Name = "Text", Type = typeof(TextBox))]
	[TemplatePart(Name = "Selector", Type = typeof(Selector))]
	public class AutoCompleteBox : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(AutoCompleteBox), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTextPropertyChanged));
		public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register("SearchText", typeof(string), typeof(AutoCompleteBox), new PropertyMetadata(string.Empty));
		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(AutoCompleteBox), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedItemPropertyChanged));
		public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(AutoCompleteBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		private TextBox textBox;
		private ISelectionAdapter selectionAdapter;

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public string SearchText
		{
			get { return (string)GetValue(SearchTextProperty); }
			set { SetValue(SearchTextProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue(SelectedItemProperty); }
			set { SetValue(SelectedItemProperty, value); }
		}

		public bool IsDropDownOpen
		{
			get { return (bool)GetValue(IsDropDownOpenProperty); }
			set { SetValue(IsDropDownOpenProperty, value); }
		}

		public string SelectedText
		{
			get { return textBox != null ? textBox.SelectedText : string.Empty; }
			set { if (textBox != null) textBox.SelectedText = value; }
		}

		public int SelectionStart
		{
			get { return textBox != null ? textBox.SelectionStart : 0; }
			set { if (textBox != null) textBox.SelectionStart = value; }
		}

		public int SelectionLength
		{
			get { return textBox != null ? textBox.SelectionLength : 0; }
			set { if (textBox != null) textBox.SelectionLength = value; }
		}

		public override void OnApplyTemplate()
		{
			if (textBox != null)
			{
				textBox.TextChanged -= OnTextBoxTextChanged;
			}
			base.OnApplyTemplate();
			textBox = GetTemplateChild("Text") as TextBox;
			if (textBox != null)
			{
				textBox.Text = Text;
				textBox.TextChanged += OnTextBoxTextChanged;
			}
			selectionAdapter = GetSelectionAdapterPart();
			if (selectionAdapter != null)
			{
				selectionAdapter.SelectionChanged += (sender, e) => OnSelectionChanged(e);
				selectionAdapter.Commit += (sender, e) => IsDropDownOpen = false;
				selectionAdapter.Cancel += (sender, e) => IsDropDownOpen = false;
			}
		}

		protected virtual ISelectionAdapter GetSelectionAdapterPart()
		{
			Selector selector = GetTemplateChild("Selector") as Selector;
			return selector != null ? new SelectorSelectionAdapter(selector) : null;
		}

		protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
		{
			SelectedItem = selectionAdapter != null ? selectionAdapter.SelectedItem : null;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
			{
				return;
			}
			if (IsDropDownOpen && selectionAdapter != null)
			{
				selectionAdapter.HandleKeyDown(e);
				if (e.Handled)
				{
					return;
				}
			}
			if (e.Key == Key.Escape && IsDropDownOpen)
			{
				IsDropDownOpen = false;
				e.Handled = true;
			}
		}

		protected void UpdateTextValue(string value, bool? userInitiated)
		{
			Text = value;
			if (textBox != null && textBox.Text != value)
			{
				textBox.Text = value;
			}
			if (userInitiated == true)
			{
				SearchText = value;
			}
		}

		private void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateTextValue(textBox.Text, true);
			// The toolkit opens the drop-down only once the text reaches MinimumPrefixLength and
			// filtered items exist. This stub has no items source or filtering, so it opens the
			// drop-down for any non-empty text.
			IsDropDownOpen = !string.IsNullOrEmpty(textBox.Text);
		}

		private static void OnTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteBox box = (AutoCompleteBox)d;
			if (box.textBox != null && box.textBox.Text != (string)e.NewValue)
			{
				box.textBox.Text = (string)e.NewValue;
			}
		}

		/// <summary>
		/// In the toolkit a new SelectedItem also writes the item's text into Text, but this stub
		/// only hands the item to the selection adapter.
		/// </summary>
		private static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			AutoCompleteBox box = (AutoCompleteBox)d;
			if (box.selectionAdapter != null && box.selectionAdapter.SelectedItem != e.NewValue)
			{
				box.selectionAdapter.SelectedItem = e.NewValue;
			}
		}
	}
}
