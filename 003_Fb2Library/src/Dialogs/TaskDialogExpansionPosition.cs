/*
 * Placement of a task dialog's expanded area: none, in the header or in the footer.
 */
namespace Fb2Library.Dialogs
{
	public enum TaskDialogExpansionPosition
	{
		None,
		Header,
		Footer
	}
}
