// BLToolkit: a working replacement over linq2db. The value a NULL string column maps to; linq2db maps NULL to
// null, so only null (the value the program sets) is honoured.
namespace BLToolkit.Common
{
	public static class Configuration
	{
		public static class NullableValues
		{
			public static string String { get; set; }
		}
	}
}
