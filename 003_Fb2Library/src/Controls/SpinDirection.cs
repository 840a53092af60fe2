namespace Fb2Library.Controls
{
	/// <summary>
	/// Direction of a single spin step.
	/// </summary>
	public enum SpinDirection
	{
		/// <summary>
		/// Spin in the up or in the "increase value" direction.
		/// </summary>
		Increase,
		/// <summary>
		/// Spin in the down or in the "decrease value" direction.
		/// </summary>
		Decrease
	}
}
