using System;

namespace Fb2Library
{
	/// <summary>
	/// A merge of two authors that the library refused; the authors page shows its message.
	/// </summary>
	[Serializable]
	public class MergeAuthorsException : Exception
	{
		public MergeAuthorsException(string message)
			: base(message)
		{
		}
	}
}
