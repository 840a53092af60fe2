namespace Fb2Library.Dialogs
{
	/// <summary>
	/// The result a task dialog's standard button gives; equal to the button's Value.
	/// </summary>
	public enum TaskDialogSimpleResult
	{
		Ok = 1,
		Cancel = 2
	}
}
