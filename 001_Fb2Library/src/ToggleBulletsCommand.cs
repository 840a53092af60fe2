/*
 * Binds the WPF ToggleBullets editing command to a rich text box and shows it checked when the
 * selection starts and ends in list items of one disc-marked list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

/// <summary>
/// Checkable command that toggles a bullet list in a rich text box.
/// </summary>
internal sealed class ToggleBulletsCommand : CheckableCommandBase {
	private readonly RichTextBox michTextBox;

	public ToggleBulletsCommand(RichTextBox textBox)
		: base(textBox) {
		this.michTextBox = textBox;
	}

	protected override RoutedCommand Command {
		get { return EditingCommands.ToggleBullets; }
	}

	public override bool? IsChecked {
		get {
			Paragraph sPara = this.michTextBox.Selection.Start.Paragraph;
			Paragraph ePara = this.michTextBox.Selection.End.Paragraph;

			if (sPara != null) {
				// A selection spanning two lists or reaching a plain paragraph shows unchecked.
				if ((ePara != null) && (sPara.Parent is ListItem) && (ePara.Parent is ListItem)
				    && ReferenceEquals(((ListItem) sPara.Parent).List, ((ListItem) ePara.Parent).List)
				    && (((ListItem) sPara.Parent).List != null)) {
					TextMarkerStyle style = ((ListItem) sPara.Parent).List.MarkerStyle;

					// Numbered or other marker styles count as unchecked.
					if (style == TextMarkerStyle.Disc) {
						return true;
					}
				}
			}

			return false;
		}
	}

	public override void Execute(object parameter) {
		base.Execute(parameter);
		// Toggling changes list structure, so the checked state is refreshed after the command
		// runs.
		RaiseIsCheckedChanged();
	}
}
