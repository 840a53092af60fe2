/*
 * Pairs a grouping key function with a function giving the group's display title, as BookGrouping
 * uses them; both are required, and a null one throws ArgumentNullException.
 */
using System;


sealed class SelectorPair<T> {
	private readonly Func<T, object> _keySelector;
	private readonly Func<T, string> _valueSelector;

	public SelectorPair(Func<T, object> keySelector, Func<T, string> valueSelector) {
		if(keySelector == null) {
			throw new ArgumentNullException(StringTable.GetString(2004154734));
		}
		if(valueSelector == null) {
			throw new ArgumentNullException(StringTable.GetString(2004154748));
		}
		_keySelector = keySelector;
		_valueSelector = valueSelector;
	}


	public Func<T, object> KeySelector {
		get {
			return _keySelector;
		}
	}


	public Func<T, string> ValueSelector {
		get {
			return _valueSelector;
		}
	}
}
