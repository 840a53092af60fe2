namespace Fb2Library
{
	/// <summary>
	/// The program's identity as dialogs show it.
	/// </summary>
	internal sealed class ApplicationInfo
	{
		public static readonly ApplicationInfo Instance = new ApplicationInfo();

		public string Title
		{
			get { return Properties.Resources.ApplicationName; }
		}
	}
}
