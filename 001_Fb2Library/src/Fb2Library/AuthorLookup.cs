using System.Collections.Generic;
using Fb2Library.Models;

namespace Fb2Library
{
	/// <summary>
	/// The authors page's view models by author id. A synonym shares its author's id, so only the first view model
	/// with an id is kept: the author's own, which the author query lists before the synonyms.
	/// </summary>
	internal sealed class AuthorLookup : Dictionary<int, AuthorViewModel>
	{
		public AuthorLookup(IEnumerable<AuthorViewModel> authors)
		{
			foreach (AuthorViewModel author in authors)
			{
				if (!ContainsKey(author.Id))
				{
					Add(author.Id, author);
				}
			}
		}
	}
}
