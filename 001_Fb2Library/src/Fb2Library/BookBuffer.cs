using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Fb2Library
{
	/// <summary>
	/// The rows a page has loaded (books, authors): filled on a worker thread, then handed to the
	/// list on the UI thread, which shows later adds and removes at once.
	/// </summary>
	public class BookBuffer<T> : ObservableCollection<T>
	{
		public BookBuffer()
		{
		}

		public BookBuffer(List<T> items)
			: base(items)
		{
		}
	}
}
