namespace Fb2Library
{
	/// <summary>
	/// Log entries carry a category and a priority.
	/// </summary>
	public interface ILoggerFacade
	{
		/// <summary>
		/// Write a new log entry.
		/// </summary>
		/// <param name="message">The message body to log.</param>
		/// <param name="category">Category of the entry.</param>
		/// <param name="priority">The priority of the entry.</param>
		void Log(string message, Category category, Priority priority);
	}
}
