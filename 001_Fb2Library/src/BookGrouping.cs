/*
 * Builds a flat list for a grouped book view. Each selector level files an item into a group keyed
 * by every selector key up to that level, and groups nest under the group of the level above. Each
 * book goes under its deepest group. A level whose key is null or an empty string is skipped for
 * that item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Utils;
using Fb2Library.Models;


static class BookGrouping {

	/// <summary>
	/// A level-1 group is keyed by selectors 0 and 1 together, so the same author under two genres
	/// gives two separate groups.
	/// </summary>
	private static MultiKey CreateKey<T>(T item, SelectorPair<T>[] selectors, int level) {
		object[] keys = new object[level + 1];
		for(int i = 0; i < level + 1; i++) {
			keys[i] = selectors[i].KeySelector(item);
		}
		return new MultiKey(keys);
	}


	private static bool IsEmptyKey(object key) {
		if(key == null) {
			return true;
		}
		string text = key as string;
		return text != null && text.Length == 0;
	}


	public static List<BookViewModel> GroupBooks(IEnumerable<BookViewModel> books, SelectorPair<BookViewModel>[] selectors) {
		return GroupBooksBy(books, book => book, selectors);
	}


	public static List<BookViewModel> GroupBooksBy<T>(IEnumerable<T> items, Func<T, BookViewModel> projection, SelectorPair<T>[] selectors) {
		if(items == null) {
			throw new ArgumentNullException(StringTable.GetString(2004156133));
		}
		if(projection == null) {
			throw new ArgumentNullException(StringTable.GetString(2004154696));
		}
		if(selectors.Length > 0) {
			List<Dictionary<MultiKey, BookGroupViewModel>> levels = new List<Dictionary<MultiKey, BookGroupViewModel>>();
			for(int i = 0; i < selectors.Length; i++) {
				levels.Add(new Dictionary<MultiKey, BookGroupViewModel>());
			}
			List<BookViewModel> result = new List<BookViewModel>();
			foreach(T item in items) {
				BookViewModel book = projection(item);
				BookGroupViewModel parent = null;
				for(int level = 0; level < selectors.Length; level++) {
					if(!IsEmptyKey(selectors[level].KeySelector(item))) {
						Dictionary<MultiKey, BookGroupViewModel> groups = levels[level];
						MultiKey key = CreateKey(item, selectors, level);
						BookGroupViewModel group;
						if(!groups.TryGetValue(key, out group)) {
							group = new BookGroupViewModel();
							group.BookTitle = selectors[level].ValueSelector(item);
							groups.Add(key, group);
							if(parent != null) {
								group.NestingLevel = parent.NestingLevel + 1;
								parent.Children.Add(group);
							} else {
								result.Add(group);
							}
						}
						parent = group;
					}
				}
				// When every level's key was empty the book gets no parent and keeps its own
				// NestingLevel.
				if(parent != null) {
					book.NestingLevel = parent.NestingLevel + 1;
					parent.Children.Add(book);
				}
				// Every book is added to the result, even one already placed under a group. Of the
				// groups, only top-level ones are added; nested groups are reached through
				// Children.
				result.Add(book);
			}
			return result;
		}
		return new List<BookViewModel>(items.Select(item => projection(item)));
	}
}
