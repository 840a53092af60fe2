namespace Fb2Library.Modularity
{
	/// <summary>
	/// WhenAvailable modules start with the program; OnDemand ones only when asked for.
	/// </summary>
	public enum InitializationMode
	{
		WhenAvailable,
		OnDemand
	}
}
