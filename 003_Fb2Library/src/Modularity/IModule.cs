namespace Fb2Library.Modularity
{
	/// <summary>
	/// A module of the program; Initialize runs once, after the modules it depends on.
	/// </summary>
	public interface IModule
	{
		void Initialize();
	}
}
