using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Exposes an existing enumerator as an enumerable sequence.
/// </summary>
/// <typeparam name="T"></typeparam>
public sealed class GenericEnumerableWrapper<T> : IEnumerable<T>
{
	IEnumerator<T> enumerator;

	/// <summary>
	/// Every GetEnumerator call returns this same instance, so the wrapper can be enumerated only
	/// once, and a second foreach resumes where the first stopped.
	/// </summary>
	public GenericEnumerableWrapper(IEnumerator<T> value)
	{
		enumerator = value;
	}

	/// <summary>
	/// The enumerator is taken here, at construction, not lazily per GetEnumerator call.
	/// </summary>
	public GenericEnumerableWrapper(IEnumerable<T> value)
	{
		enumerator = value.GetEnumerator();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return enumerator;
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return enumerator;
	}
}

/// <summary>
/// Exposes an existing enumerator as an enumerable sequence.
/// </summary>
public sealed class EnumerableWrapper : IEnumerable
{
	readonly IEnumerator enumerator;

	/// <summary>
	/// Same single-use rule as the generic wrapper: one shared enumerator for all callers.
	/// </summary>
	public EnumerableWrapper(IEnumerator value)
	{
		enumerator = value;
	}

	public EnumerableWrapper(IEnumerable value)
	{
		enumerator = value.GetEnumerator();
	}

	public IEnumerator GetEnumerator()
	{
		return enumerator;
	}
}
