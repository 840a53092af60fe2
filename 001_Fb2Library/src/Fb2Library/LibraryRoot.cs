/*
 * Models the top-level node of the library folder tree, which owns an observable list of child
 * folders, cannot be collapsed or selected, and looks up direct children by title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Fb2Library.Properties;

namespace Fb2Library {
	public class LibraryRoot : AbstractFolderViewModel {
		private readonly ObservableCollection<AbstractFolderViewModel> _children;

		public LibraryRoot(string title, IEnumerable<AbstractFolderViewModel> children)
			: this() {
			if (children == null) throw new ArgumentNullException("children");
			Title = title;
			foreach (AbstractFolderViewModel child in children) {
				child.Parent = this;
				_children.Add(child);
			}
		}

		public LibraryRoot() {
			_children = new ObservableCollection<AbstractFolderViewModel>();
			_children.CollectionChanged += OnChildernCollectionChanged;
		}

		/// <summary>
		/// Empty hook that subclasses can override to react to children being added or removed.
		/// </summary>
		protected virtual void OnChildernCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
		}

		public override bool IsCollapsible { get { return false; } }

		public override bool IsSelectable { get { return false; } }

		public override string Name { get { return Strings.LibraryName; } }

		public virtual ObservableCollection<AbstractFolderViewModel> Children { get { return _children; } }

		public override AbstractFolderViewModel FindChild(string title) {
			if (title == null) throw new ArgumentNullException("title");
			// Titles are compared ignoring case under the current culture; only direct children
			// are searched, and the first match wins, or null if none matches.
			return _children.FirstOrDefault(child => String.Equals(child.Title, title, StringComparison.CurrentCultureIgnoreCase));
		}
	}
}
