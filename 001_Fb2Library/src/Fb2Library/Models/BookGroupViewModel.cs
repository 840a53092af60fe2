using System.Collections.Generic;

namespace Fb2Library.Models
{
	/// <summary>
	/// A group row of a grouped book list (an author, a series): its title is the group's value,
	/// its children the groups and books beneath it.
	/// </summary>
	public class BookGroupViewModel : BookViewModel
	{
		private readonly List<BookViewModel> children = new List<BookViewModel>();

		public List<BookViewModel> Children
		{
			get { return children; }
		}

		public override bool IsGroup
		{
			get { return true; }
		}
	}
}
