namespace Fb2Library.Dialogs
{
	/// <summary>
	/// Chooses which texts are kept when the dialog falls back to a simpler form.
	/// </summary>
	public enum DownlevelTextMode
	{
		/// <summary>
		/// Show both MainInstruction and Content text.
		/// </summary>
		MainInstructionAndContent,

		/// <summary>
		/// Show just the MainInstruction text.
		/// </summary>
		MainInstructionOnly,

		/// <summary>
		/// Show just the Content text.
		/// </summary>
		ContentOnly
	}
}
