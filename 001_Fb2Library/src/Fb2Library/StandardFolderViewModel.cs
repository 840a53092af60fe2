using BLToolkit.Data;

using Fb2Library.Models;

namespace Fb2Library
{
	/// <summary>
	/// Предоставляет методы, которые объявляют, без привязки к конкретному типу,
	/// модель ViewModel для фильтров и групп поиска книг.
	/// </summary>
	public abstract class StandardFolderViewModel : VirtualFolderViewModel
	{
		/// <summary>
		/// Shared by all instances: the first pair selects by AuthorList, the second by SequenceId
		/// together with Sequence.
		/// </summary>
		private static readonly SelectorPair<BookViewModel>[] groupByDescriptor = {
				new SelectorPair<BookViewModel>(x => x.AuthorList, x => x.AuthorList),

				new SelectorPair<BookViewModel>(x => x.SequenceId, x => x.Sequence) };

		protected StandardFolderViewModel(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Returns the array itself, not a copy.
		/// </summary>
		internal override SelectorPair<BookViewModel>[] GroupByDescriptor
		{
			get { return groupByDescriptor; }
		}

		private sealed class SearchState
		{
			public DbManager Database;
			public int BatchSize;
		}
	}
}
