namespace Fb2Library.Config
{
	/// <summary>
	/// The user interface language the general settings hold.
	/// </summary>
	public enum Fb2LibraryCulture
	{
		[LanguageResource("GeneralOptionsPage_DefaultLanguage", ResourceType = typeof(Properties.Strings))]
		SystemDefault,
		[LanguageResource("English")]
		Invariant,
		[LanguageResource("Русский")]
		Russian,
		[LanguageResource("Polski")]
		Polish
	}
}
