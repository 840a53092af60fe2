using Fb2Library.Mapping;

/// <summary>
/// Copies field sourceIndex of a source into field destIndex of a destination, converting between
/// the two field types; EntryRegistry keeps one per (field type, property type) pair.
/// </summary>
internal abstract class LookupValue
{
	public abstract void Map(IMapDataSource source, object sourceObject, int sourceIndex, IMapDataDestination dest, object destObject, int destIndex);
}
