/*
 * Superscript toggle for a RichTextBox: it runs WPF's ToggleSuperscript through the base command
 * and reports the checked state from the selection's baseline alignment.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

internal sealed class SuperscriptToggleCommand : CheckableCommandBase
{
	public SuperscriptToggleCommand(RichTextBox textBox) : base(textBox)
	{
		this.textBox = textBox;
	}

	protected override RoutedCommand Command
	{
		get
		{
			return EditingCommands.ToggleSuperscript;
		}
	}

	protected override void OnSelectionChanged()
	{
		base.OnSelectionChanged();
		RaiseCanExecuteChanged();
	}

	public override bool? IsChecked
	{
		get
		{
			object value = this.textBox.Selection.GetPropertyValue(Inline.BaselineAlignmentProperty);
			// A selection with mixed alignment yields UnsetValue, so that case and null both
			// report unchecked.
			return new bool?(value != DependencyProperty.UnsetValue && value != null && value.Equals(BaselineAlignment.Superscript));
		}
	}

	public override void Execute(object parameter)
	{
		base.Execute(parameter);
		// The check state is re-raised after toggling, because the alignment changes while the
		// selection stays the same.
		RaiseIsCheckedChanged();
	}

	private readonly RichTextBox textBox;
}
