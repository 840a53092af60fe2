using System.Globalization;

/// <summary>
/// Stands for the program's hidden strings. Nothing is decoded: each call returns a marker made
/// from the id alone, the same for every form of the call.
/// </summary>
public static class StringTable
{
	public static string Get(int id)
	{
		return "str" + id.ToString(CultureInfo.InvariantCulture);
	}

	public static string GetString(int id)
	{
		return Get(id);
	}

	public static string ejy(int id)
	{
		return Get(id);
	}
}
