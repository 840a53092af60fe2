using System;

namespace Fb2Library
{
	/// <summary>
	/// A merge of two authors that the library refused: one of them is gone, or both are the same author.
	/// </summary>
	[Serializable]
	public class MergeAuthorsException : Exception
	{
	}
}
