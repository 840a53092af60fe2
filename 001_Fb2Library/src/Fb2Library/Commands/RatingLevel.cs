namespace Fb2Library.Commands
{
	/// <summary>
	/// The level a rating menu entry sets: one to five stars, or none (the entry that removes the
	/// user's grade). The menu names the levels One..Five and None, the rating command Value1..Value5
	/// and Remove.
	/// </summary>
	internal enum RatingLevel
	{
		Remove,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		None = Remove,
		One = Value1,
		Two = Value2,
		Three = Value3,
		Four = Value4,
		Five = Value5
	}
}
