/// <summary>
/// The keys under which a genre's group holds its description in each language.
/// </summary>
internal static class LanguageCookie
{
	public const string RuRu = GroupCatalog.GenreDescriptionRussianColumnName;
}
