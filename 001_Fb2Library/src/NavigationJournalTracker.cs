/*
 * Adjusts the Back and Forward journal of a WPF NavigationService through reflection on its
 * non-public members. The constructor follows InternalJournal, then BackForwardStack, then the
 * ObjectStackEmpty field to reach a list of JournalEntry objects. It also looks up the
 * NavigationTargetHolder entry type, that type's NavigationTarget-typed property and the
 * JournalEntry RecordNavigationPersistance property. A failed lookup leaves its field null. Each
 * method checks the fields it needs and then does nothing rather than throwing. Both methods match
 * an entry when its target URI, resolved against App.BaseUri, has a path and query equal to the
 * given URI, ignoring case.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Navigation;

internal sealed class NavigationJournalTracker {
	private readonly object _navigationHistory;
	private readonly Type _navigationTargetHolderType;
	/// <summary>
	/// Holds the same list object the journal holds, so changes made through it change the journal
	/// itself.
	/// </summary>
	private readonly List<JournalEntry> _forwardStack;
	private readonly PropertyInfo _navigationTargetHolderProperty;
	private readonly PropertyInfo _recordNavigationPersistanceProperty;

	private const string _NAVIGATION_SERVICE_INTERNAL_JOURNAL = "InternalJournal";
	private const string _NAVIGATION_HISTORY_BACK_FORWARD_STACK = "BackForwardStack";
	private const string _NAVIGATION_HISTORY_OBJECT_STACK_EMPTY = "ObjectStackEmpty";
	private const string _JOURNAL_ENTRY_TYPE_NAVIGATION_TARGET_HOLDER = "MS.Internal.Navigation.NavigationTargetHolder";
	private const string _JOURNAL_ENTRY_PROPERTY_RECORD_NAVIGATION_PERSISTANCE = "RecordNavigationPersistance";
	private const string _NAVIGATION_TARGET_HOLDER_PROPERTY_IS_DEAD = "IsDead";

	public NavigationJournalTracker(NavigationService inner)
	{
		if (inner == null)
			throw new ArgumentNullException("inner");

		PropertyInfo internalJournalProperty = typeof(NavigationService).GetProperty(_NAVIGATION_SERVICE_INTERNAL_JOURNAL, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		if (internalJournalProperty != null)
		{
			object navigationHistory = internalJournalProperty.GetValue(inner, null);
			if (navigationHistory != null)
			{
				PropertyInfo forwardStackProperty = navigationHistory.GetType().GetProperty(_NAVIGATION_HISTORY_BACK_FORWARD_STACK, BindingFlags.Instance | BindingFlags.Public| BindingFlags.NonPublic);
				if (forwardStackProperty != null)
				{
					_navigationHistory = forwardStackProperty.GetValue(navigationHistory, null);
					if (_navigationHistory != null)
					{
						FieldInfo field = _navigationHistory.GetType().GetField(_NAVIGATION_HISTORY_OBJECT_STACK_EMPTY, BindingFlags.Instance | BindingFlags.NonPublic);
						if (field != null)
						{
							_forwardStack = (List<JournalEntry>)field.GetValue(_navigationHistory);
						}
					}
				}
			}
		}

		_navigationTargetHolderType = typeof(JournalEntry).Assembly.GetType(_JOURNAL_ENTRY_TYPE_NAVIGATION_TARGET_HOLDER);
		if (_navigationTargetHolderType != null)
		{
			// Takes the first property, in the order GetProperties returns them, whose type can
			// hold a NavigationTarget.
			_navigationTargetHolderProperty = Array.Find(_navigationTargetHolderType.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic), p => p.PropertyType.IsAssignableFrom(typeof(Fb2Library.NavigationTarget)));
		}
		_recordNavigationPersistanceProperty = typeof(JournalEntry).GetProperty(_JOURNAL_ENTRY_PROPERTY_RECORD_NAVIGATION_PERSISTANCE, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	internal void MarkVisitedEntries(Uri uri)
	{
		// The argument check runs before the field checks, so a null uri throws even when
		// reflection found nothing.
		if (uri == null)
			throw new ArgumentNullException("uri");
		if (_forwardStack != null && _navigationTargetHolderType != null && _recordNavigationPersistanceProperty != null)
		{
			foreach (JournalEntry item in _forwardStack)
			{
				JournalEntry journalEntry = item;
				if (journalEntry == null)
					continue;
				if (journalEntry.GetType() == _navigationTargetHolderType && _navigationTargetHolderProperty != null)
				{
					Fb2Library.NavigationTarget navigationTarget = _navigationTargetHolderProperty.GetValue(journalEntry, null) as Fb2Library.NavigationTarget;
					if (navigationTarget == null)
						continue;
					Uri navigationUri = new Uri(Fb2Library.App.BaseUri, navigationTarget.Uri);
					if (string.Compare(navigationUri.PathAndQuery, uri.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0)
						_recordNavigationPersistanceProperty.SetValue(journalEntry, (byte) 1, null);
				}
			}
		}
	}

	/// <summary>
	/// Drops from the journal every entry whose target path and query equal the given URI, so
	/// Back and Forward no longer reach a closed view.
	/// </summary>
	internal void RemoveEntry(Uri uri)
	{
		if (uri == null)
			throw new ArgumentNullException("uri");
		if (_forwardStack != null && _navigationTargetHolderType != null && _navigationTargetHolderProperty != null)
		{
			// RemoveAll edits the journal's list in place and removes every matching entry, not
			// just the first. Null entries and entries of other types stay in the list.
			_forwardStack.RemoveAll(journalEntry =>
			{
				if (journalEntry == null || journalEntry.GetType() != _navigationTargetHolderType)
					return false;
				Fb2Library.NavigationTarget navigationTarget = _navigationTargetHolderProperty.GetValue(journalEntry, null) as Fb2Library.NavigationTarget;
				if (navigationTarget == null)
					return false;
				Uri navigationUri = new Uri(Fb2Library.App.BaseUri, navigationTarget.Uri);
				return string.Compare(navigationUri.PathAndQuery, uri.ToString(), StringComparison.InvariantCultureIgnoreCase) == 0;
			});
		}
	}
}
