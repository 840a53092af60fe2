namespace Fb2Library.Config
{
	/// <summary>
	/// The user interface language the general settings hold.
	/// </summary>
	public enum Fb2LibraryCulture
	{
		SystemDefault,
		Invariant,
		Russian,
		Polish
	}
}
