/*
 * Icons for a task dialog; Exclamation is an alias that carries Warning's value.
 */
namespace Fb2Library.Dialogs
{
	public enum TaskDialogIcon
	{
		None,
		Warning,
		Error,
		Information,
		Question,
		Shield,
		SecurityWarning,
		SecurityShieldBlue,
		Exclamation = Warning
	}
}
