using Fb2Library.Mapping;

/// <summary>
/// Reads field i of a source as a T; MapValueReaders keeps one per (field type, T) pair.
/// </summary>
internal abstract class ValueReader<T>
{
	public abstract T Map(IMapDataSource source, object obj, int index);
}
