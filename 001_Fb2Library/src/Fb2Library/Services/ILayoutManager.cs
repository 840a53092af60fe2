namespace Fb2Library.Services
{
	/// <summary>
	/// Keeps the column, splitter and grid layouts of each view in the configuration: a view gets
	/// its layout by name, registers its controls on it, and has it applied and saved.
	/// </summary>
	public interface ILayoutManager
	{
		IViewLayout CreateLayout(string viewName);

		void SaveLayout(IViewLayout layout);

		void ApplyLayout(IViewLayout layout);
	}
}
