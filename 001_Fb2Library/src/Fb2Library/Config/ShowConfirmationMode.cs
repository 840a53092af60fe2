namespace Fb2Library.Config
{
	/// <summary>
	/// Whether a confirmation prompt appears: Show/Suppress for the plain notices, Ask or a
	/// remembered answer (AlwaysYes, AlwaysNo) for the yes/no questions.
	/// </summary>
	public enum ShowConfirmationMode
	{
		Show,
		Suppress,
		Ask,
		AlwaysYes,
		AlwaysNo
	}
}
