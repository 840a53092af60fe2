/*
 * Binds the WPF ToggleBold editing command to a rich text box and shows it checked only when the
 * whole selection is bold.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

/// <summary>
/// Checkable command that toggles bold text in a rich text box.
/// </summary>
internal sealed class ToggleBoldCommand : CheckableCommandBase {
	private readonly RichTextBox michTextBox;

	public ToggleBoldCommand(RichTextBox textBox)
		: base(textBox) {
		this.michTextBox = textBox;
	}

	protected override RoutedCommand Command {
		get { return EditingCommands.ToggleBold; }
	}

	public override bool? IsChecked {
		get {
			// A selection of mixed weights yields UnsetValue, so a half-bold selection shows
			// unchecked.
			object propertyValue = this.michTextBox.Selection.GetPropertyValue(TextElement.FontWeightProperty);
			return (propertyValue != DependencyProperty.UnsetValue) && (propertyValue != null)
			       && propertyValue.Equals(FontWeights.Bold);
		}
	}
}
