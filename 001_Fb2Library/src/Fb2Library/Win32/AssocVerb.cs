namespace Fb2Library.Win32
{
	/// <summary>
	/// Shell verbs the file associations are queried and run with.
	/// </summary>
	public static class AssocVerb
	{
		public const string AssocverbOpen = "open";

		public const string AssocverbEdit = "edit";
	}
}
