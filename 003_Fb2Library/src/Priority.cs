namespace Fb2Library
{
	/// <summary>
	/// None means no priority is set; among the others, a lower number is a higher priority.
	/// </summary>
	public enum Priority
	{
		/// <summary>
		/// Undefined priority. Treated as no priority constraint should be looked for.
		/// </summary>
		None = 0,

		/// <summary>
		/// Highest priority.
		/// </summary>
		High = 1,

		/// <summary>
		/// Medium priority.
		/// </summary>
		Medium = 2,

		/// <summary>
		/// Low priority.
		/// </summary>
		Low = 3
	}
}
