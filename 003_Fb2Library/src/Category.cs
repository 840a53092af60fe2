namespace Fb2Library
{
	/// <summary>
	/// Categories a log entry can take; passed to ILoggerFacade.Log along with a Priority.
	/// </summary>
	public enum Category
	{
		Debug,
		/// <summary>
		/// Constant indicating an Exception error category.
		/// </summary>
		Exception,
		Info,
		Warn
	}
}
