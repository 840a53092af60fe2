/// <summary>
/// Names of FB2 attributes the serializable nodes read and write.
/// </summary>
internal static class Const
{
	/// <summary>
	/// The type attribute of a custom-info element, as FictionBookReader reads it.
	/// </summary>
	public static readonly string NTYPE = StringTable.GetString(2004106405);
}
