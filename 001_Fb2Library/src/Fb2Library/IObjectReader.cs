using System;

namespace Fb2Library
{
	/// <summary>
	/// Streams entities from an open result: Read returns the next one, or null past the last row.
	/// </summary>
	public interface IObjectReader<T> : IDisposable where T : class
	{
		T Read();

		void Close();
	}
}
